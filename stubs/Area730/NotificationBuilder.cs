// Stand-in for Area730.Notifications.NotificationBuilder (Area730 Android Local Notifications): the fluent builder.
namespace Area730.Notifications
{
	public class NotificationBuilder
	{
		Notification m_notification = new Notification();

		public NotificationBuilder(int id, string title, string body)
		{
			m_notification.id = id;
			m_notification.title = title;
			m_notification.body = body;
		}

		public NotificationBuilder setTicker(string ticker)
		{
			m_notification.ticker = ticker;
			return this;
		}

		/// <summary>
		/// Here and in setAlertOnlyOnce, setAutoCancel and setLargeIcon, the stub drops the
		/// argument, which the plugin's builder stores.
		/// </summary>
		public NotificationBuilder setDefaults(int flags)
		{
			return this;
		}

		public NotificationBuilder setAlertOnlyOnce(bool alertOnlyOnce)
		{
			return this;
		}

		public NotificationBuilder setDelay(long delayMilliseconds)
		{
			m_notification.delay = delayMilliseconds;
			return this;
		}

		public NotificationBuilder setRepeating(bool repeating)
		{
			m_notification.repeating = repeating;
			return this;
		}

		public NotificationBuilder setInterval(long interval)
		{
			m_notification.interval = interval;
			return this;
		}

		public NotificationBuilder setAutoCancel(bool autoCancel)
		{
			return this;
		}

		public NotificationBuilder setLargeIcon(string largeIcon)
		{
			return this;
		}

		public Notification build()
		{
			return m_notification;
		}
	}
}
