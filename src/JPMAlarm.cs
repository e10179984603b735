using UnityEngine;
using System;
using System.Globalization;
using PriveLio.Diagnostics;

/// <summary>
/// Local reminders. The device's notification service is not part of the game, so a booking is
/// recorded in PlayerPrefs as its fire time.
/// </summary>
public static class JPMAlarm
{
	public static bool			ReceiveDaily
	{
		get { return PlayerPrefs.GetInt("JPMAlarm.ReceiveDaily", 1) != 0; }
	}

	/// <summary>
	/// Books the daily reminder for this time tomorrow.
	/// </summary>
	public static void			RegisterDaily()
	{
		string fire = DateTime.Now.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
		PlayerPrefs.SetString("JPMAlarm.Daily", fire);
		PlayerPrefs.Save();
		Debugger.Log("JPMAlarm.RegisterDaily : " + fire);
	}
}
