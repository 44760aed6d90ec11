/// <summary>
/// Holds a player's in-match kills and deaths and raises the matching event on every assignment,
/// even when the value is unchanged.
/// </summary>
public class PlayerInGameKDA
{
	public delegate void Change ();

	private float _kills = 0;
	private float _deaths = 0;
	public float Kills
	{
		get { return _kills; }
		set { _kills = value; ChangeKills (); }
	}
	public float Deaths
	{
		get { return _deaths; }
		set { _deaths = value; ChangeDeaths (); }
	}

	public event Change ChangeKills;
	public event Change ChangeDeaths;
}
