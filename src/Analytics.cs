/*
 * Wraps an ad SDK instance so game code can send named analytics events with string key-value
 * payloads. The public readonly strings give callers the event names and payload keys to use.
 */
using UnityEngine;
using System.Collections.Generic;
using Acme.Ad;

public class Analytics
{
	private AdSdk adSdk;

	public readonly string GAME_START = "game.start";
	public readonly string GAME_END = "game.end";
	public readonly string SELLING_PURCHASE = "selling.purchase";


	public readonly string KEY_PLAYERS = "players";
	public readonly string KEY_KILLS = "kills";
	public readonly string KEY_DEATHS = "deaths";
	public readonly string KEY_MONEY_TOTAL = "money";


	public readonly string KEY_CURRENCY = "currency";
	public readonly string KEY_ITEM = "item";
	public readonly string KEY_COST = "cost";
	public readonly string KEY_ROUND_CURRENCY = "roundcurrency";




	public Analytics(AdSdk _adSdk)
	{
		adSdk = _adSdk;
	}

	/// <summary>
	/// Forwards the key and values unchanged to the SDK held since construction; nothing is checked
	/// here.
	/// </summary>
	public void SendEvent(string eventKey, Dictionary<string, string> values)
	{
		adSdk.Event (eventKey, values);
	}

}
