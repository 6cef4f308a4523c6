/*
 * Maps the current team, read from TeamCentralControl.Team on every access, to fixed action-name
 * strings. Each public property switches on that team: MELBEBEX and SLALRITO share some names and
 * differ on others, such as "participate_in" versus "participate", and any other team value yields
 * the NA string "no_action". Nothing is cached, so a team change shows on the next read.
 */
using UnityEngine;

public class OGC {
	
	#region Private Properties
	private static Team T {
		get { return TeamCentralControl.Team; }
	}
	
	/// <summary>
	/// Fallback each public property returns for a team other than MELBEBEX or SLALRITO.
	/// </summary>
	private static string NA {
		get { return "no_action"; }
	}
	#endregion
	
	#region Public Properties
	public static string Participate {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
				return "participate_in";
			case Team.SLALRITO:
				return "participate";
			default:
				return NA;
			}
		}
	}
	
	public static string Qualify {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
				return "qualify_for";
			case Team.SLALRITO:
				return "qualify";
			default:
				return NA;
			}
		}
	}
	
	/// <summary>
	/// Here both teams share one name, as in every property below except Highscore.
	/// </summary>
	public static string Advance {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
			case Team.SLALRITO:
				return "advance_to";
			default:
				return NA;
			}
		}
	}
	
	public static string Highscore {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
				return "get_highscore_in";
			case Team.SLALRITO:
				return "get_highscore";
			default:
				return NA;
			}
		}
	}
	
	public static string Win {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
			case Team.SLALRITO:
				return "win";
			default:
				return NA;
			}
		}
	}
	
	public static string Receive {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
			case Team.SLALRITO:
				return "receive";
			default:
				return NA;
			}
		}
	}
	
	public static string Gain {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
			case Team.SLALRITO:
				return "gain";
			default:
				return NA;
			}
		}
	}
	
	public static string Unlock {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
			case Team.SLALRITO:
				return "unlock";
			default:
				return NA;
			}
		}
	}
	
	public static string Join {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
			case Team.SLALRITO:
				return "join";
			default:
				return NA;
			}
		}
	}
	
	public static string Play {
		get {
			switch(OGC.T) {
			case Team.MELBEBEX:
			case Team.SLALRITO:
				return "play";
			default:
				return NA;
			}
		}
	}
	#endregion
}
