// Stand-in for the phone's local notifications: keeps the scheduled ones by id, cancels by id.
using System.Collections.Generic;
using UnityEngine;

namespace SylaRiaFramework.Sample
{
    public class LocalNotification
    {
        // id -> "title: message"
        public static Dictionary<int, string> scheduled = new Dictionary<int, string>();

        public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
        {
            scheduled[id] = title + ": " + message;
            System.Console.WriteLine("Notification " + id + " after " + delay + "s every " + timeout + "s: " + scheduled[id]);
        }

        public static void CancelNotification(int id)
        {
            if (scheduled.Remove(id)) System.Console.WriteLine("Notification " + id + " cancelled");
        }
    }
}
