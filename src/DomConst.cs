/// <summary>
/// Card id strings that are compared against the nameId keys DataManager indexes. CARD_RUINS is the
/// one id that getDataCard resolves to a different card when no card with that id exists.
/// </summary>
public class DomConst {
	public const string CARD_COLONY = "colony";
	public const string CARD_PROVINCE = "province";
	public const string CARD_DUCHY = "duchy";
	public const string CARD_ESTATE = "estate";
	public const string CARD_CURSE = "curse";
	public const string CARD_POTION = "potion";
	public const string CARD_PLATINUM = "platinum";
	public const string CARD_GOLD = "gold";
	public const string CARD_SILVER = "silver";
	public const string CARD_COPPER = "copper";
    public const string CARD_BAGOFGOLD = "bagOfGold";
    public const string CARD_DIADEM = "diadem";
    public const string CARD_FOLLOWERS = "followers";
    public const string CARD_PRINCESS = "princess";
	public const string CARD_TRUSTYSTEED = "trustySteed";
    public const string CARD_RUINS = "ruins";
}
