using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A shared server clock, plus a per-instance start/end window whose callbacks are driven by
/// calling UpdateTimer.
/// </summary>
public class Timer {
	private static bool serverTimeSynced = false;
	private static DateTime lastServerTime;
	private static float lastServerSyncTime;

	/// <summary>
	/// Only invoked event if registered until the last event.
	/// </summary>
	public Action CallbackUpdate = null;
	public Action CallbackEnd = null;
	
	public DateTime StartTime = DateTime.MinValue;		// does contain seconds/HH/mm/ dd/MM/yyyy (could be more)
	public DateTime EndTime = DateTime.MinValue;		// does contain seconds/HH/mm/ dd/MM/yyyy (could be more)
	
	private bool callbackEndInvoked = false;
	public bool logEnabled = false;

    public Timer ()
	{
	}
	
	public static DateTime ServerTime {
		get {
			// Extrapolates from the last sync using realtimeSinceStartup, which is unaffected by
			// Time.timeScale. Before any sync the base is DateTime.MinValue.
			return lastServerTime.AddSeconds(Time.realtimeSinceStartup - lastServerSyncTime);
		}
	}
	
	public static void TrySyncServerTime(Hashtable table) {
		if (table.ContainsKey("server_time")) {
			// server_time is read as seconds since 1970-01-01 and may carry a fraction.
			double timestamp = double.Parse(table["server_time"].ToString());
			lastServerTime = Timer.ConvertTimestampToDatetime(timestamp);
			lastServerSyncTime = Time.realtimeSinceStartup;
			serverTimeSynced = true;
			
			LoggerSingleton<AppLogger>.Info("server time synced: " + lastServerTime);
			LoggerSingleton<AppLogger>.Info("local time synced: " + GetLocalTime());
		}
	}
	
	public static DateTime GetLocalTime() {
		// ServerTime has Unspecified kind, which this conversion treats as UTC.
		DateTime result =  TimeZone.CurrentTimeZone.ToLocalTime(ServerTime);
		return result;
	}
	
	public static DateTime ConvertServerTimestampToLocalDateTime(double timeSpan)
	{	
		DateTime dt = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).AddSeconds(timeSpan);
		return TimeZone.CurrentTimeZone.ToLocalTime(dt);
	}
	
	/// <summary>
	/// Check if the current time is within period.
	/// </summary>
	/// <returns>
	/// True if the current time is within the period.
	/// </returns>
	/// <param name='beginTime'>
	/// Start time.
	/// </param>
	/// <param name='endTime'>
	/// End time.
	/// </param>
	public static bool CheckWithinPeriod(DateTime beginTime, DateTime endTime) {
		// Both bounds are inclusive.
		if (Timer.ServerTime.CompareTo(beginTime) >= 0 && Timer.ServerTime.CompareTo(endTime) <= 0) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns time remaining. Note if the value is negative then the the time value has expired.
	/// </summary>
	/// <returns>
	/// The remaining time.
	/// </returns>
	/// <param name='endTime'>
	/// The end time.
	/// </param>
	public static TimeSpan GetRemainingTime(DateTime endTime) {
		// Negative once endTime has passed.
		return endTime.Subtract(Timer.ServerTime);
	}
	
	/// <summary>
	/// Returns time remaining in the following format
	/// Day,	hh:"mm:"ss
	/// hh:,	mm:ss
	/// mm:,	ss
	/// ss
	/// -that is if it has reached terminal state it can leave out the latst roles
	/// </summary>
	/// <returns>
	/// The remaining time string.
	/// </returns>
	/// <param name='endTime'>
	/// End time.
	/// </param>
	public static string GetRemainingTimeString(DateTime endTime) {
		// Example: 1 day 2 h 3 min 4 s gives "1" + IDS_DAYS + " 02:03:04". 45 s gives "00:00:45".
		// The day part appears only when Days > 0.
		TimeSpan remainingTime = GetRemainingTime (endTime);
		string result = string.Empty;
		string dayShortString = Localization.instance.Get("IDS_DAYS") + " ";
		if (remainingTime.Days > 0) {
			result += remainingTime.Days.ToString() + dayShortString;
		}
		if (remainingTime.Hours >= 0 || result != string.Empty) {
			result += remainingTime.Hours.ToString("D2") + ":";
		}
		
		if (remainingTime.Minutes >= 0 || result != string.Empty) {
			result += remainingTime.Minutes.ToString("D2") + ":";
		}
		
		if (remainingTime.Seconds >= 0 || result != string.Empty) {
			result += remainingTime.Seconds.ToString("D2");
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns how much time has passed since datetime
	/// </summary>
	/// <param name="datetime">Specified datetime</param>
	/// <returns>A string representing the time delta, which is specified in localized format</returns>
	public static string GetPastTimeString(DateTime datetime) {
		// Future times give an empty string. Under a minute still reads as 1 minute. Values are
		// truncated, so 90 minutes reads as 1 hour. From 30 days on, the fixed month text is used.
		TimeSpan passTime = Timer.ServerTime - datetime;
		if (passTime.TotalSeconds < 0) {
			return string.Empty;
		} else if (passTime.TotalSeconds < Timer.SecondsPerMinute) {
			return string.Format(Localization.instance.Get("IDS_TIME_AGO_MINUTES"), 1);
		} else if (passTime.TotalMinutes < Timer.MinutesPerHour) {
			return string.Format(Localization.instance.Get("IDS_TIME_AGO_MINUTES"), (int)passTime.TotalMinutes);
		} else if (passTime.TotalHours < Timer.HoursPerDay) {
			return string.Format(Localization.instance.Get("IDS_TIME_AGO_HOURS"), (int)passTime.TotalHours);
		} else if (passTime.TotalDays < Timer.DaysPerMonth) {
			return string.Format(Localization.instance.Get("IDS_TIME_AGO_DAYS"), (int)passTime.TotalDays);
		} else {
			return Localization.instance.Get("IDS_TIME_AGO_MONTH");
		}
	}
	
	/// <summary>
	/// Returns how much time has passed since timestamp in localized format
	/// </summary>
	/// <param name="timestamp">Time in server timestamp</param>
	/// <returns>A string in localized format, which represents passed time</returns>
	public static string GetPastTimeString(long timestamp) {
		DateTime datetime = Timer.ConvertTimestampToDatetime (timestamp);
		return Timer.GetPastTimeString (datetime);
	}
	
	/// <summary>
	/// Converts the timestamp to datetime.
	/// </summary>
	/// <returns>
	/// The timestamp to datetime.
	/// </returns>
	/// <param name='timestamp'>
	/// Timestamp.
	/// </param>
	public static DateTime ConvertTimestampToDatetime(double timestamp) {
		// Kind is Unspecified. ConvertServerTimestampToLocalDateTime instead builds a Utc value
		// and converts it to local time.
		return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(timestamp);
	}
	
	public static double ConvertDatetimeToTimestamp(DateTime datetime) {
		DateTime stampTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		// Inverse of ConvertTimestampToDatetime; the Kind of datetime plays no part in the
		// subtraction.
		return (datetime - stampTime).TotalSeconds;
	}

    public bool IsValid {
		get {
			return Timer.CheckWithinPeriod (this.StartTime, this.EndTime);
		}
	}
	
	public string TimeLeft {
		get {
			// Empty outside the window, including before StartTime.
			return this.IsValid ? Timer.GetRemainingTimeString(this.EndTime) : string.Empty;
		}
	}
					 
	
	public bool IsEnd {
		get {
			// Strictly after EndTime, so at exactly EndTime IsEnd is false while IsValid is still
			// true.
			return Timer.ServerTime.Ticks > this.EndTime.Ticks;
		}
	}
	
	/// <summary>
	/// According to the timer's validity, spawns the time base events.
	/// </summary>
	public void Init() {
		LogDebug("start: " + this.StartTime + " end: " + this.EndTime + " cur: " + Timer.ServerTime + " valid: " + this.IsValid);
		// A timer already ended at Init, against a synced server time, never fires
		// CallbackEnd.
		this.callbackEndInvoked = serverTimeSynced && this.IsEnd;
	}
	
	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public void Destroy() {
		// Event flags are not reset. UpdateTimer still runs afterwards but has nothing to call.
		this.CallbackUpdate = null;
		this.CallbackEnd = null;
	}
	
	#region Time Constants
	public const uint MillisecondsPerSecond = 1000;
	public const uint SecondsPerMinute = 60;
	public const uint MinutesPerHour = 60;
	public const uint HoursPerDay = 24;
	public const uint MinutesPerDay = Timer.MinutesPerHour * Timer.HoursPerDay;
	public const uint DaysPerYear = 365; // we don't care about leap yeas, it was our decision
    public const uint DaysPerWeek = 7;
	public const uint DaysPerMonth = 30; // we don't care about different lengths, it was our decision
    #endregion	
	
	#region Methods
	/// <summary>
	/// Updates Timer and any time base events
	/// </summary>
	public void UpdateTimer() {
		// to prevent timer event triggered by time desynced
		if (!serverTimeSynced) {
			// Before the first sync ServerTime is not anchored to the server, so no callback
			// fires.
			return;
		}
		
		// Always update the timer if valid (not end)
		if (!IsEnd) {
			// Runs on every call until the end, including before StartTime.
			if (CallbackUpdate != null) {
				CallbackUpdate();
			}
		} else {
			if (!callbackEndInvoked) {
				// Set before the callback runs, so re-entering UpdateTimer from it cannot fire the
				// end event twice.
				callbackEndInvoked = true;
				if (CallbackEnd != null) {
					CallbackEnd();
				}
			}
		}
	}
	#endregion
	
    #region Logger
    private class Logger : LoggerSingleton<Timer.Logger> {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the Logger class.
        /// </summary>
        public Logger() {
            SetLoggerName("App.Tools.Timer");
        }
        #endregion
    }
    #endregion
	
	private void LogDebug(string msg) {
		if (logEnabled) {
            Logger.Debug(msg);
        }
	}
}
