// Stand-in for Area730.Notifications.Notification (Area730 Android Local Notifications): what a built notification holds.
namespace Area730.Notifications
{
	public class Notification
	{
		public int id;
		public string title;
		public string body;
		public string ticker;
		// Milliseconds from scheduling to the first post; interval is the repeat period (-1 when unset).
		public long delay;
		public bool repeating;
		public long interval = -1;
	}
}
