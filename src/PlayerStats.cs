using UnityEngine;

public class PlayerStats
{
	public string team;
	public string nickname;

	// Позиция игрока в конце игры
	public int place;

	public float kills;
	public float deaths;

	// Уникальный ID игрока полученный от PhotonPlayer
	public float uniqueID;

	/// <summary>
	/// The ID comes in as an int but is stored in a float field.
	/// </summary>
	public PlayerStats(string _team, string _nickname, int _place, float _kills, float _deaths, int _uniqueID)
	{
		team = _team; 
		nickname = _nickname;
		place = _place;
		kills = _kills;
		deaths = _deaths;
		uniqueID = _uniqueID;
	}
}
