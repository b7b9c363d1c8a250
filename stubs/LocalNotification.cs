// Stand-in for the Android local-notification plugin (global LocalNotification): records scheduled
// notifications and logs them; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Notification
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public Color32 BgColor;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public string SmallIcon;
    }

    /// <summary>Pending notifications, in the order sent. Sending an id again replaces that id's entry.</summary>
    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool light = true, string smallIcon = "")
    {
        lock (Scheduled)
        {
            Scheduled.RemoveAll(n => n.Id == id);
            // Entries stay in this list after their delay has passed, and only CancelNotification
            // or ClearNotifications removes them, whereas the plugin posts the notification once
            // the delay elapses.
            Scheduled.Add(new Notification
            {
                Id = id, Delay = delay, Title = title, Message = message, BgColor = bgColor,
                Sound = sound, Vibrate = vibrate, Light = light, SmallIcon = smallIcon,
            });
        }
        Debug.Log("[LocalNotification] send " + id + " in " + delay + ": " + title + " / " + message);
    }

    public static void CancelNotification(int id)
    {
        int removed;
        lock (Scheduled) removed = Scheduled.RemoveAll(n => n.Id == id);
        if (removed > 0) Debug.Log("[LocalNotification] cancel " + id);
    }

    public static void ClearNotifications()
    {
        lock (Scheduled) Scheduled.Clear();
        Debug.Log("[LocalNotification] clear");
    }
}
