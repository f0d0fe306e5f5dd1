/*
 * Defines six named icon choices, valued 0 through 5 in declaration order.
 */
namespace Assets.SimpleAndroidNotifications
{
public enum NotificationIcon
{
	/// <summary>
	/// Bell is 0, so an unassigned NotificationIcon defaults to Bell.
	/// </summary>
	Bell,
	Clock,
	Event,
	Heart,
	Message,
	Star
}
}
