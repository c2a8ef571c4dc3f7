/*
 * A clash-detection window sized relative to the primary screen. It tracks in a static flag
 * whether it is open and stays topmost once it loses keyboard focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PluginResources.viewModels.customTickets;

namespace PluginResources.views.customTickets.clashDetection
{
    /// <summary>
    /// Interaction logic for ClashDetectionWindow.xaml
    /// </summary>
    public partial class ClashDetectionWindow : Window
    {
        public ClashDetectionWindow()
        {
            Icon = Utility.GetResource<BitmapImage>("LogoIcon32");
            // The window covers 80% of the primary screen's height and 90% of its width; a
            // 1080-pixel-high screen gives 864.
            Height = SystemParameters.PrimaryScreenHeight * 0.8;
            Width = SystemParameters.PrimaryScreenWidth * 0.9;
            InitializeComponent();
        }

        /// <summary>
        /// Static, so it is shared by all instances. It is set when a window initializes and
        /// cleared when one closes.
        /// </summary>
        public static bool IsOpen { get; private set; }

        private void Window_Closed(object sender, EventArgs e)
        {
            IsOpen = false;
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            IsOpen = true;
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Losing keyboard focus makes the window topmost, so it stays above other windows.
        /// </summary>
        private void Window_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var window = sender as Window;
            window.Topmost = true;
        }
    }
}
