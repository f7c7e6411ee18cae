// Stand-in for Plugin.LocalNotifications: the phone's notification service; scheduled notifications wait in Pending for the host to list.
using System;
using System.Collections.Generic;
using Plugin.LocalNotifications.Abstractions;

namespace Plugin.LocalNotifications.Abstractions
{
    public interface ILocalNotifications
    {
        void Show(string title, string body, int id, DateTime notifyTime);
        void Cancel(int id);
    }
}

namespace Plugin.LocalNotifications
{
    public static class CrossLocalNotifications
    {
        public static ILocalNotifications Current { get; } = new LocalNotifications();

        /// <summary>The scheduled notifications by id; a Show with an id already there replaces it.</summary>
        public static readonly Dictionary<int, (string Title, string Body, DateTime NotifyTime)> Pending =
            new Dictionary<int, (string Title, string Body, DateTime NotifyTime)>();

        class LocalNotifications : ILocalNotifications
        {
            public void Show(string title, string body, int id, DateTime notifyTime)
            {
                lock (Pending)
                    Pending[id] = (title, body, notifyTime);
            }

            public void Cancel(int id)
            {
                lock (Pending)
                    Pending.Remove(id);
            }
        }
    }
}
