// Stands in for the LocalNotification plug-in (the device's local notifications) as
// Client/NotificationManager.cs and Client/Notification.cs call it: nothing is ever sent. Each call is
// recorded in Records, for tests to read, and printed to stdout as one line.
using System;
using System.Collections.Generic;

public static class LocalNotification
{
	public class Record
	{
		public bool Cancel;
		public int Id;
		public TimeSpan Delay;
		public string Title;
		public string Text;
	}

	public static readonly List<Record> Records = new List<Record>();

	public static void SendNotification(int id, TimeSpan delay, string title, string text)
	{
		Records.Add(new Record { Id = id, Delay = delay, Title = title, Text = text });
		Console.WriteLine("LocalNotification: send " + id + " in " + delay + ": " + title + " | " + text);
	}

	public static void CancelNotification(int id)
	{
		Records.Add(new Record { Cancel = true, Id = id });
		Console.WriteLine("LocalNotification: cancel " + id);
	}
}
