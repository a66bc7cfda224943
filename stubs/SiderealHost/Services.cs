// Stand-in for the Android head's platform services that the shared code resolves through
// DependencyService: the notification manager and the app-settings opener.
using System;
using System.Collections.Generic;
using System.Threading;
using Sidereal.Shared;

namespace Sidereal.Host
{
    /// <summary>
    /// Schedules each reminder under the lowest free id and shows it on the UI thread when its
    /// time comes.
    /// </summary>
    public sealed class NotificationManager : INotificationManager
    {
        /// <summary>
        /// SendNotification schedules a one-shot timer under the lowest free id; when it fires, it
        /// removes its own entry and posts ReceiveNotification to the UI loop, which prints the
        /// text and raises NotificationReceived.
        /// </summary>
        private readonly UiLoop loop;

        private readonly Dictionary<int, Timer> scheduled = new Dictionary<int, Timer>();

        public NotificationManager(UiLoop loop)
        {
            this.loop = loop;
        }

        public event EventHandler NotificationReceived;

        public int Count
        {
            get { lock (scheduled) return scheduled.Count; }
        }

        public void Initialize()
        {
        }

        public bool AllowsNotifications() => true;

        public void SendNotification(string title, string message, DateTime? notifyTime = null)
        {
            lock (scheduled)
            {
                var id = 0;
                while (scheduled.ContainsKey(id))
                    id++;
                var due = (notifyTime ?? DateTime.Now) - DateTime.Now;
                scheduled[id] = new Timer(_ =>
                {
                    DeleteNotification(id);
                    loop.Post(__ => ReceiveNotification(title, message), null);
                }, null, due < TimeSpan.Zero ? TimeSpan.Zero : due, Timeout.InfiniteTimeSpan);
            }
        }

        public void ReceiveNotification(string title, string message)
        {
            Console.WriteLine("Notification: " + title + ": " + message);
            NotificationReceived?.Invoke(this, EventArgs.Empty);
        }

        public void DeleteNotification(int id)
        {
            lock (scheduled)
            {
                if (scheduled.TryGetValue(id, out var timer))
                {
                    timer.Dispose();
                    scheduled.Remove(id);
                }
            }
        }
    }

    sealed class AppSettingsHelper : IAppSettingsHelper
    {
        public void OpenAppSettings() => Console.WriteLine("Settings: the app's settings were opened");
    }
}
