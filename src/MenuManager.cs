using UnityEngine;

/// <summary>
/// Holds the scene's menu screens: each direct child of this object is a screen named by its id
/// ("_01Splash", "_02MainMenu", ...). One manager per scene; the screen queued for the next Menu
/// load survives the scene change.
/// </summary>
public class MenuManager : MonoBehaviour
{
	public static MenuManager Instance;

	private static string mScreenOnLoad = null;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// True while the Menu scene is loaded.
	/// </summary>
	public static bool IsInMenu
	{
		get
		{
			return Application.loadedLevelName == "Menu";
		}
	}

	/// <summary>
	/// Shows the screen with that id and hides every other one.
	/// </summary>
	public static void GoToMenuScreen(string id)
	{
		if( Instance == null)
		{
			return;
		}

		Transform trans = Instance.transform;
		GameObject screen = null;
		for( int i = 0; i < trans.childCount; i++)
		{
			GameObject child = trans.GetChild(i).gameObject;
			if( child.name == id)
			{
				screen = child;
			}
			else
			{
				child.SetActive(false);
			}
		}

		if( screen != null)
		{
			screen.SetActive(true);
		}
	}

	public static void GoToMenuScreenOnLoad(string id)
	{
		mScreenOnLoad = id;
	}

	/// <summary>
	/// Shows the screen queued by GoToMenuScreenOnLoad, once, or else the default.
	/// </summary>
	public static void ShowOnLoadScreen(string defaultId)
	{
		string id = string.IsNullOrEmpty(mScreenOnLoad) ? defaultId : mScreenOnLoad;
		mScreenOnLoad = null;
		GoToMenuScreen(id);
	}

	public static void ShowNoMenu()
	{
		GoToMenuScreen(null);
	}

	public static bool IsScreenActive(string id)
	{
		Transform screen = Instance == null ? null : Instance.transform.Find(id);
		return screen != null && screen.gameObject.activeSelf;
	}
}
