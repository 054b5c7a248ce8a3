/*
 * Shows one on-screen notification at a time, fed from a queue kept in descending priority order.
 * Update advances the current notification's timer, keeps it invisible through its delay, fades it
 * along FadeOutCurve over its duration, then dequeues the next one and applies its text,
 * alignment, color and localization. ShowNotification deduplicates by id: a matching current
 * notification is replaced and restarted, a higher-priority one can take over from a current one
 * that has barely started, and otherwise it joins the queue or replaces a queued entry with the
 * same id. Fixed ids such as "STANCE", "LEVEL" and "MUSIC" make repeated messages of one kind
 * replace each other.
 */
using System;
using System.Collections.Generic;
using SkaterXL.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationManager : MonoBehaviourSingleton<NotificationManager>
{
	public TMP_Text NotificationLabel;
	public I2.Loc.Localize NotificationLocalizer;
	public CanvasGroup NotificationRenderer;
	public AnimationCurve FadeOutCurve = AnimationCurve.Linear(0, 1, 1, 0);
	public Color NormalColor;
	public Color ErrorColor;
	public Color WarningColor;

	private List<Notification> notificationQueue = new List<Notification>();
	private Notification currentNotification = null;

	public bool Hidden
	{
		get => _hidden;
		// While hidden, Update returns early, so timers stop and nothing is dequeued until this is
		// set back to false.
		set
		{
			NotificationRenderer.gameObject.SetActive(!value);
			_hidden = value;
		}
	}

	private bool _hidden = false;

	/// <summary>
	/// Error maps to ErrorColor, Warning to WarningColor, anything else to NormalColor; it reads
	/// currentNotification, so it is only used while one is set.
	/// </summary>
	private Color LabelColor => currentNotification.type == NotificationType.Error ? ErrorColor : currentNotification.type == NotificationType.Warning ? WarningColor : NormalColor;
	
	#region Unity Methods

	private void Update()
	{
		if (Hidden)
			return;
		
		if(currentNotification != null)
		{
			currentNotification.timer += Time.deltaTime;

			if(currentNotification.timer > currentNotification.delay)
			{
				// With delay 1 and duration 5: at timer 0.5 alpha stays 0; at timer 3.5, t = 0.5
				// and the default linear curve gives alpha 0.5; once timer reaches 6, t is 1 and
				// the notification is dropped.
				float t = (currentNotification.timer - currentNotification.delay) / currentNotification.duration;
				if(t >= 1)
				{
					currentNotification = null;
				}
				else
				{
					float alpha = FadeOutCurve.Evaluate(t);
					NotificationRenderer.alpha = alpha;
				}
			}
			else
			{
				NotificationRenderer.alpha = 0;
			}
		}

		if(currentNotification == null && notificationQueue.Count > 0)
		{
			currentNotification = notificationQueue[0];
			notificationQueue.RemoveAt(0);
			currentNotification.timer = 0f;
			NotificationRenderer.alpha = FadeOutCurve.Evaluate(0f);
			NotificationLabel.alignment = currentNotification.alignment;
			NotificationLabel.SetText(currentNotification.message);
			NotificationLabel.color = LabelColor;

			// When localized, the message is used as the localization term rather than as final
			// text.
			if(currentNotification.localize)
			{
				NotificationLocalizer.enabled = true;
				NotificationLocalizer.SetTerm(currentNotification.message);
			}
			else
			{
				NotificationLocalizer.enabled = false;
			}
		}

		// The renderer is active only while a notification is current, and SetActive is called
		// only when that state changes.
		if (NotificationRenderer.gameObject.activeSelf != (currentNotification != null))
		{
			NotificationRenderer.gameObject.SetActive(currentNotification != null);
		}
	}

	#endregion

	#region Public Methods

	public class Notification
	{
		public float delay;
		public string id;
		public string message;
		public float duration = 4f;
		public bool localize = true;
		public NotificationType type;
		public TextAlignmentOptions alignment = TextAlignmentOptions.Center;
		public float timer;
		public int priority;

		/// <summary>
		/// This constructor gives each notification a fresh GUID id, so it never matches another
		/// and is never deduplicated.
		/// </summary>
		public Notification(string message, float duration, bool localize, NotificationType type, TextAlignmentOptions position = TextAlignmentOptions.Center, int priority =0, float delay = 0f) : this(Guid.NewGuid().ToString(), message, duration, localize, type, position ,priority, delay: delay)
		{
		}
		
		public Notification(string id, string message, float duration, bool localize, NotificationType type, TextAlignmentOptions position = TextAlignmentOptions.Center, int priority =0, float delay = 0f)
		{
			this.id = id;
			this.message = message;
			this.duration = duration;
			this.localize = localize;
			this.type = type;
			alignment = position;
			timer = 0f;
			this.priority = priority;
			this.delay = delay;
		}
	}

	public enum NotificationType
	{
		Normal,
		Error,
		Warning
	}

	public void ShowNotification(string id, string message, float duration = 5f, bool localize = false, NotificationType type = NotificationType.Normal, TextAlignmentOptions alignment = TextAlignmentOptions.Center, int priority = 0, float delay=0)
	{
		ShowNotification(new Notification(id, message, duration, localize, type, alignment, priority, delay));
	}
	
	public void ShowNotification(string message, float duration = 5f, bool localize = false, NotificationType type = NotificationType.Normal, TextAlignmentOptions alignment = TextAlignmentOptions.Center, float delay=0)
	{
		// This overload always uses priority 0.
		ShowNotification(new Notification(message, duration, localize, type, alignment, delay: delay));
	}

	public void ShowNotification(Notification notification)
	{
		if(currentNotification != null && currentNotification.id == notification.id)
		{
			currentNotification = notification;
			currentNotification.timer = 0f;
			NotificationRenderer.alpha = FadeOutCurve.Evaluate(0f);
			NotificationLabel.SetText(currentNotification.message);
			NotificationLabel.alignment = currentNotification.alignment;
			NotificationLabel.color = LabelColor;
			NotificationLocalizer.enabled = currentNotification.localize;
			if (currentNotification.localize) NotificationLocalizer.SetTerm(currentNotification.message);
			return;
		}

		// Pre-emption needs a strictly higher priority and a current notification that has run
		// under 0.01 seconds or is hidden. The displaced one goes back to the front of the queue
		// with its timer reset, and any queued copy of the new id is removed.
		if(currentNotification != null && currentNotification.priority < notification.priority)
		{
			if(currentNotification.timer < 0.01f || Hidden)
			{
				notification.timer = 0f;
				currentNotification.timer = 0f;
				notificationQueue.Insert(0, currentNotification);
				
				currentNotification = notification;
				NotificationRenderer.alpha = FadeOutCurve.Evaluate(0f);
				NotificationLabel.alignment = currentNotification.alignment;
				NotificationLabel.SetText(currentNotification.message);
				NotificationLabel.color = LabelColor;
				NotificationLocalizer.enabled = currentNotification.localize;
				if (currentNotification.localize) NotificationLocalizer.SetTerm(currentNotification.message);
				
				for(int i = 0; i < notificationQueue.Count; i++)
				{
					if (notificationQueue[i].id == notification.id)
					{
						notificationQueue.RemoveAt(i);
						break;
					}
				}
				
				return;
			}
		}
		
		// order by priority
		bool alreadyExists = false;
		for(int i = 0; i < notificationQueue.Count; i++)
		{
			if (notificationQueue[i].id == notification.id)
			{
				notificationQueue[i] = notification;
				alreadyExists = true;
				break;
			}
		}
		
		if (!alreadyExists)
		{
			notificationQueue.Add(notification);
		}
		
		// Sorts by descending priority: a queue of priorities 0 then 10 becomes 10 then 0.
		// List.Sort is unstable, so equal priorities may change order.
		notificationQueue.Sort((n1, n2) => n2.priority.CompareTo(n1.priority));
	}

	public void ShowStanceNotification(Stance stance)
	{
		ShowNotification("STANCE", stance.ToString() + " Stance", 5.0f, false, NotificationType.Normal);
	}

	public void ShowLevelNotification(LevelInfo currentLevel)
	{
		// Level names use priority 10, top alignment and a one-second delay, so they can take over
		// from lower-priority messages.
		ShowNotification("LEVEL", currentLevel.FullName, 5.0f, false, NotificationType.Normal, TextAlignmentOptions.Top, 10, 1);
	}

	public void ShowMusicChangeNotification(MusicTrackInfo newTrack)
	{
		// Music titles are skipped entirely when the setting to display them is off.
		if (!SettingsManager.Instance.DisplayMusicTitles)
			return;

		ShowNotification(new Notification(
			"MUSIC",
			newTrack.artistName + "•" + newTrack.trackName + "  <sprite name=\"music\">",
			6.0f,
			false,
			NotificationType.Normal
		));
	}

	public void RemoveNotification(string id)
	{
		// Clearing the current notification lets the next Update dequeue the following one; a
		// queued entry is removed only when the current one does not match.
		if(currentNotification != null && currentNotification.id == id)
		{
			currentNotification = null;
		}
		else
		{
			int index = notificationQueue.FindIndex(n => n.id == id);
			
			if (index >= 0)
			{
				notificationQueue.RemoveAt(index);
			}
		}
	}

	#endregion
}
