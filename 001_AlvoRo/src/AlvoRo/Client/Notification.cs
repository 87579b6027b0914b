/*
 * Tracks one local notification whose id is persisted in PlayerPrefs under StorageId; an Id of 0
 * means none is pending. Schedule cancels any previous notification, schedules a new one and saves
 * its id. Update cancels it once it is within 30 seconds of its due time.
 */
using System;
using UnityEngine;

namespace AlvoRo.Client
{
public class Notification
{
	public int Id { get; private set; }
	public string StorageId { get; private set; }
	public string DescId { get; private set; }

	private DateTime startTime;
	private int durationInSeconds;
	private bool scheduling;

	public Notification(string storageId, string descId)
	{
		StorageId = storageId;
		DescId = descId;

		Id = PlayerPrefs.GetInt(StorageId, 0);
	}

	public void Schedule(int seconds)
	{
		if (Id > 0)
		{
			LocalNotification.CancelNotification(Id);
		}
		startTime = DateTime.Now;
		durationInSeconds = seconds;
		Id = NotificationManager.ScheduleNotification(DescId, seconds);
		scheduling = true;

		Save();
	}

	public void Update()
	{
		if (scheduling)
		{
			// For example, a 600-second notification is cancelled once 570 seconds have passed;
			// with 30 seconds or less it is cancelled on the first Update. scheduling is not
			// restored from PlayerPrefs, only Id.
			if ((DateTime.Now - startTime).TotalSeconds >= durationInSeconds - 30)
			{
				Cancel();
			}
		}
	}

	public void Cancel()
	{
		if (Id > 0)
		{
			LocalNotification.CancelNotification(Id);
		}
		scheduling = false;
		Id = 0;

		Save();
	}

	private void Save()
	{
		PlayerPrefs.SetInt(StorageId, Id);
	}
}
}
