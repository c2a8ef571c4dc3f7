using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PluginResources.helpers.notifications;

namespace PluginResources.views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        private readonly DispatcherTimer toastTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };

        /// <summary>
        /// Loads the XAML layout and shows every NotificationManager message as a short toast.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
            toastTimer.Tick += (s, e) =>
            {
                toastTimer.Stop();
                toast.Visibility = Visibility.Collapsed;
            };
            NotificationManager.OnNewNotification += (s, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                toastText.Text = e.Message;
                toast.Visibility = Visibility.Visible;
                toastTimer.Stop();
                toastTimer.Start();
            }));
        }
    }
}
