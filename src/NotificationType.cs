/// <summary>
/// Kinds of notification count; value 0 is the count over all of them.
/// </summary>
public enum NotificationType
{
	NotificationAllCount = 0,
}
