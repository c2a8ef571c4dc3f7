/*
 * Lazily created singleton that broadcasts text messages: ShowMessage raises a static event with
 * the instance as sender and the text wrapped in NotificationEventArgs. Because the event is
 * static, handlers subscribe on the class and receive messages from every caller of the shared
 * instance.
 */
using System;

namespace PluginResources.helpers.notifications
{
    public class NotificationManager
    {
        public static event EventHandler<NotificationEventArgs> OnNewNotification;

        private static NotificationManager instance;

        private NotificationManager() { }

        public static NotificationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NotificationManager();
                }
                return instance;
            }
        }

        public void ShowMessage(string message)
        {
            // With nothing subscribed the message is dropped.
            OnNewNotification?.Invoke(this, new NotificationEventArgs(message));
        }


        public class NotificationEventArgs : EventArgs
        {
            public string Message { get; }

            public NotificationEventArgs(string message)
            {
                Message = message;
            }
        }
    }
}
