using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenmetor.PushNotifications
{
	/// <summary>
	/// Stand-in for the device's notification service (not rebuilt): local notifications are kept
	/// in a schedule that the game can read back and cancel, but the system never shows them, and
	/// no remote notification arrives.
	/// </summary>
	public class PushNotifications
	{
		public interface ILocalNotification
		{
			DateTime fireDate { get; set; }
			string alertBody { get; set; }
			int applicationIconBadgeNumber { get; set; }
			bool hasAction { get; set; }
			string soundName { get; set; }
			IDictionary userInfo { get; set; }
		}

		private class LocalNotification : ILocalNotification
		{
			public DateTime fireDate { get; set; }
			public string alertBody { get; set; }
			public int applicationIconBadgeNumber { get; set; }
			public bool hasAction { get; set; }
			public string soundName { get; set; }
			public IDictionary userInfo { get; set; }
		}

		private static PushNotifications _instance;

		private readonly List<ILocalNotification> _scheduled = new List<ILocalNotification>();
		private int _badgeNumber;

		public static PushNotifications GetInstance()
		{
			if (_instance == null)
			{
				_instance = new PushNotifications();
			}
			return _instance;
		}

		public ILocalNotification CreateLocalNotification()
		{
			return new LocalNotification();
		}

		public void ScheduleLocalNotification(ILocalNotification notification)
		{
			_scheduled.Add(notification);
		}

		public ILocalNotification[] GetScheduledLocalNotifications()
		{
			return _scheduled.ToArray();
		}

		public void CancelAllLocalNotifications()
		{
			_scheduled.Clear();
		}

		/// <summary>
		/// Drops the notifications already delivered, the ones whose fire date has passed.
		/// </summary>
		public void ClearLocalNotifications()
		{
			_scheduled.RemoveAll(delegate(ILocalNotification n) { return n.fireDate <= DateTime.Now; });
		}

		public void ClearRemoteNotifications()
		{
		}

		/// <summary>
		/// The app icon's badge; a negative number clears it.
		/// </summary>
		public void SetBadgeNumber(int number)
		{
			_badgeNumber = Math.Max(number, 0);
		}
	}
}
