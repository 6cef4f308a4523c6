/// <summary>
/// What a boost improves: the timing of the swipes or their angle.
/// </summary>
public enum BonusType
{
	Timing,
	Angle,
}

/// <summary>
/// The boost items sold on the boost screen.
/// </summary>
public enum BonusItemName
{
	EnergyDrink,
	EnergyBar,
	CustomShoes,
	CustomShoelaces,
}

/// <summary>
/// One boost bought for the coming session: the item, what it improves, by how much, and its GUID.
/// </summary>
public class Bonus
{
	public BonusItemName mItem;
	public BonusType     mType;
	public double        mValue;
	public string        mGUID;
	
	public Bonus(BonusItemName item, BonusType type, double value, string guid)
	{
		mItem  = item;
		mType  = type;
		mValue = value;
		mGUID  = guid;
	}
}
