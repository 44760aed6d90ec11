/*
 * Schedules seven weekly repeating notifications through an Android Java class, with text chosen
 * by weekday from the localization table. Initializer calls Initialize once after it sets the
 * language, and each slot's delay is measured from now. The instance methods only log their
 * arguments.
 */
using UnityEngine;
using System;

public class PushManager
{
	public PushManager()
	{
		
	}

	private static readonly string keyPushOne = "Push.1";
	private static readonly string keyPushTwo = "Push.2";
	private static readonly string keyPushThree = "Push.3";
	private static readonly string keyPushFour = "Push.4";
	private static readonly int secondsInWeek = 604800;
	private static readonly string pushTitle = "Blocks vs Pixels";

	public static void Initialize(SmartLocalization.LanguageManager language)
	{
		AndroidJavaClass push = new AndroidJavaClass ("com.acme.push.PushManager");

		DateTime currentTime = DateTime.Now;
		DateTime nextTime = DateTime.Now;
		// Moves to hour 14 of today and keeps the minutes. For example, 09:30 becomes 14:30 and
		// 20:15 becomes 14:15 the same day, before the loop adds a day.
		nextTime = nextTime.AddHours (14 - nextTime.Hour);

		for(int i = 0; i < 7; i++)
		{
			nextTime = nextTime.AddDays (1);
			// The seven slots fall on the next seven days at that hour, so ids 201 to 207 each
			// cover one weekday, repeated every week.
			int timeOffset = (int)nextTime.Subtract (currentTime).TotalSeconds;
			DayOfWeek dayOfWeek = nextTime.DayOfWeek;
			push.CallStatic ("StartRepeatPush",
				201 + i, (long) timeOffset, (long)secondsInWeek, pushTitle, GetTextDependsOnDayOfWeek(dayOfWeek, language));
		}	
	}

	private static string GetTextDependsOnDayOfWeek (DayOfWeek day, SmartLocalization.LanguageManager language)
	{
		string textPush = string.Empty;

		// Weekdays alternate Push.1 and Push.2, while Saturday and Sunday get Push.3 and Push.4.
		switch (day)
		{
		case DayOfWeek.Monday:
			textPush = language.GetTextValue(keyPushOne);
			break;
		case DayOfWeek.Tuesday:
			textPush = language.GetTextValue(keyPushTwo);
			break;
		case DayOfWeek.Wednesday:
			textPush = language.GetTextValue(keyPushOne);
			break;
		case DayOfWeek.Thursday:
			textPush = language.GetTextValue(keyPushTwo);
			break;
		case DayOfWeek.Friday:
			textPush = language.GetTextValue(keyPushOne);
			break;
		case DayOfWeek.Saturday:
			textPush = language.GetTextValue(keyPushThree);
			break;
		case DayOfWeek.Sunday:
			textPush = language.GetTextValue(keyPushFour);
			break;
		}

		return textPush;
	}

	public void ScheduleWithDelay(int id, int delayMinutes, string title, string message, bool byDay = true)
	{
		Debug.Log ("Schduled Id:" + id + " delayed:" + delayMinutes + "\"" + title + "\n\"\"" + message + "\"");
	}

	public void Schedule(int id, DateTime dateTime, string title, string message)
	{
		Debug.Log ("Schduled Id:" + id + " In:" + dateTime + "\"" + title + "\n\"\"" + message + "\"");
	}
}
