/*
 * Contract for platform notifications: a received event, setup, sending with an optional time,
 * deletion by id, and an allowed-or-not query.
 */
using System;

namespace Sidereal.Shared
{
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;
        void Initialize();
        void SendNotification(string title, string message, DateTime? notifyTime = null);
        void ReceiveNotification(string title, string message);
        void DeleteNotification(int id);
        bool AllowsNotifications();
    }
}
