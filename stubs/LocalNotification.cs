// Stands in for the LocalNotification plug-in (the device's local notifications) as
// Client/NotificationManager.cs and Client/Notification.cs call it: nothing is ever sent. Each call is
// printed to stdout as one line.
using System;

public static class LocalNotification
{
	public static void SendNotification(int id, TimeSpan delay, string title, string text)
	{
		Console.WriteLine("LocalNotification: send " + id + " in " + delay + ": " + title + " | " + text);
	}

	public static void CancelNotification(int id)
	{
		Console.WriteLine("LocalNotification: cancel " + id);
	}
}
