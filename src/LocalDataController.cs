/*
 * Persists the player's nickname, language choice, lifetime kills and deaths, win, loss and draw
 * counts and a cheater flag in PlayerPrefs, and keeps in-memory copies for reads. The constructor
 * seeds zeroed counters on first run and loads them on later runs. SetRoundStats adds a finished
 * round and saves, and the win percentage is recomputed after each load or update.
 */
using UnityEngine;
public class LocalDataController
{
	private string nickname;
	private string lastLanguage;
	private float kills;
	private float deaths;
	private float winPercent;
	private float wins;
	private float losses;
	private float draws;


	private bool isCheater;
	private readonly string KEY_FIRST_LOAD = "GAME";
	private readonly string KEY_PLAYER_NAME = "NICKNAME";

	private readonly string KEY_KILLS = "KILLS";
	private readonly string KEY_DEATHS = "DEATHS";

	private readonly string KEY_WIN_NUM = "WIN";
	private readonly string KEY_LOSE_NUM = "LOSE";
	private readonly string KEY_DRAW_NUM = "DRAW";

	private readonly string KEY_CHEATER = "FUNNY";
	private readonly string KEY_LAST_LANGUAGE = "LANGUAGE";

	private bool firstLoad = false;

	public LocalDataController()
	{
		// Only the presence of KEY_FIRST_LOAD decides the branch, not its stored value.
		if (!PlayerPrefs.HasKey(KEY_FIRST_LOAD))
		{
			PlayerPrefs.SetString (KEY_FIRST_LOAD, "yep");
			PlayerPrefs.SetFloat (KEY_KILLS, 0f);
			PlayerPrefs.SetFloat (KEY_DEATHS, 0f);

			PlayerPrefs.SetFloat (KEY_WIN_NUM, 0f);
			PlayerPrefs.SetFloat (KEY_LOSE_NUM, 0f);
			PlayerPrefs.SetFloat (KEY_DRAW_NUM, 0f);

			PlayerPrefs.SetFloat (KEY_CHEATER, 0f);

			// IsFirstLoad returns true on the run that created the keys, and false on every later
			// run.
			firstLoad = true;

			// An empty language tells Initializer to pick one from the device language.
			lastLanguage = string.Empty;
		} else
		{
			kills = PlayerPrefs.GetFloat (KEY_KILLS);
			deaths = PlayerPrefs.GetFloat (KEY_DEATHS);
			wins = PlayerPrefs.GetFloat (KEY_WIN_NUM);
			losses = PlayerPrefs.GetFloat (KEY_LOSE_NUM);
			draws = PlayerPrefs.GetFloat (KEY_DRAW_NUM);
			lastLanguage = PlayerPrefs.GetString (KEY_LAST_LANGUAGE, string.Empty);
			isCheater = PlayerPrefs.GetFloat (KEY_CHEATER) > 0;

			CalcWinPercentage ();
		}
	}

	public string GetLastLanguage()
	{
		return lastLanguage;
	}


	/// <summary>
	/// Returns null, not an empty string, when no name has been saved.
	/// </summary>
	public string GetLastName()
	{
		if (PlayerPrefs.HasKey (KEY_PLAYER_NAME))
			return PlayerPrefs.GetString (KEY_PLAYER_NAME);
		return null;
	}

	public void SetNewName(string name)
	{
		PlayerPrefs.SetString (KEY_PLAYER_NAME, name);
		PlayerPrefs.Save ();
	}

	public void SetNewLanguage(string lang)
	{
		lastLanguage = lang;
		PlayerPrefs.SetString (KEY_LAST_LANGUAGE, lastLanguage);
		PlayerPrefs.Save ();
	}

	public bool HasName()
	{
		return PlayerPrefs.HasKey (KEY_PLAYER_NAME);
	}

	public float GetKills()
	{
		return kills;
	}

	public float GetDeaths()
	{
		return deaths;
	}

	/// <summary>
	/// Returns the whole-number win percentage, not the win count.
	/// </summary>
	public float GetWins()
	{
		return winPercent;
	}

	public float GetDraws()
	{
		return draws;
	}

	public bool IsFirstLoad()
	{
		return firstLoad;
	}

	public bool CheckKey(string key)
	{
		return PlayerPrefs.HasKey (key);
	}

	private void CalcWinPercentage()
	{
		// Draws are left out. Example: 3 wins and 1 loss give (int)(0.75 * 100) = 75. With no wins
		// the result is 0, which also avoids dividing by zero when no games were decided.
		winPercent = wins > 0 ? (int)((wins / (wins + losses)) * 100f) : 0;
	}

	public void SetRoundStats(float _kills, float _deaths, EndGameState endGameState)
	{
		kills += _kills;
		deaths += _deaths;

		PlayerPrefs.SetFloat (KEY_KILLS, kills);
		PlayerPrefs.SetFloat (KEY_DEATHS, deaths);

		// A state outside these three cases updates only kills and deaths.
		switch (endGameState)
		{
		case EndGameState.DRAW:
			draws++;
			PlayerPrefs.SetFloat (KEY_DRAW_NUM, draws);
			break;
		case EndGameState.LOSE:
			losses++;
			PlayerPrefs.SetFloat (KEY_LOSE_NUM, losses);
			break;
		case EndGameState.WIN:
			wins++;
			PlayerPrefs.SetFloat (KEY_WIN_NUM, wins);
			break;
		}

		PlayerPrefs.Save ();

		CalcWinPercentage ();
	}

	public void RememberAsCheater()
	{
		// The early return keeps repeated calls from writing and saving again.
		if (isCheater)
			return;

		isCheater = true;
		PlayerPrefs.SetFloat (KEY_CHEATER, 1f);
		PlayerPrefs.Save ();


	}
}
