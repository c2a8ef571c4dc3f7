/*
 * Maximized window for a ticket image. Its static IsOpen flag, shared by all instances, is set
 * when a window initializes and cleared when it closes, which lets callers refuse to open a second
 * one.
 */
using System;
using System.Windows;

namespace PluginResources.views.customTickets
{
    /// <summary>
    /// Interaction logic for ImageWindow.xaml
    /// </summary>
    public partial class ImageWindow : Window
    {
        public ImageWindow()
        {
            InitializeComponent();
        }
        public static bool IsOpen { get; private set; }

        private void ImageWindow_Closed(object sender, EventArgs e)
        {
            IsOpen = false;
        }

        private void ImageWindow_Initialized(object sender, EventArgs e)
        {
            IsOpen = true;
            this.WindowState = WindowState.Maximized;
        }
    }
}
