/// <summary>
/// String identifiers for the two teams, RED and BLUE.
/// </summary>
public class PlayerTeam {

	public const string RED = "RED";
	public const string BLUE = "BLUE";
}
