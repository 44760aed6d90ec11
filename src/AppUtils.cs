/// <summary>
/// Shared string constants: property keys for health, money, room readiness, team, kills, deaths
/// and weapon, plus the game-type key and its DM and TDM values, which other code compares against
/// GlobalSettings.gameType.
/// </summary>
public class AppUtils {

	public const string PROPERTY_HEALTH_ATTRIBUTE = "propHAttr";
	public const string PROPERTY_MONEY_ATTRIBUTE = "propMAttr";
	public const string PROPERTY_ROOM_READY = "roomReady";
	public const string PROPERTY_TEAM = "Team";
	public const string PROPERTY_KILLS = "Kills";
	public const string PROPERTY_DEATHS = "Deaths";
	public const string PROPERTY_WEAPON = "Weapon";


	public const string GAME_TYPE = "GAME_TYPE";
	public const string GAME_DM = "DM";
	public const string GAME_TDM = "TDM";

}
