// Stand-in for Area730.Notifications.AndroidNotifications (Area730 Android Local Notifications): the device's pending
// notifications by id (a new one with the same id replaces the old), and the ids cancelled, in order; each call is logged.
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
	public static class AndroidNotifications
	{
		public static readonly Dictionary<int, Notification> scheduled = new Dictionary<int, Notification>();
		public static readonly List<int> cancelled = new List<int>();

		public static void scheduleNotification(Notification notification)
		{
			scheduled[notification.id] = notification;
			Debug.Log("AndroidNotifications: schedule " + notification.id + " \"" + notification.body + "\" in " + notification.delay + " ms");
		}

		public static void cancelNotification(int id)
		{
			scheduled.Remove(id);
			cancelled.Add(id);
			Debug.Log("AndroidNotifications: cancel " + id);
		}
	}
}
