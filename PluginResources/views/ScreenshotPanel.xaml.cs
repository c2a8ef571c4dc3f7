/*
 * Window that displays a given bitmap; InitializeComponent runs first so the screenshot element
 * exists before its Source is set.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace PluginResources.views
{
    /// <summary>
    /// Interaction logic for ScreenshotPanel.xaml
    /// </summary>
    public partial class ScreenshotPanel : Window
    {
        public ScreenshotPanel(BitmapImage ss)
        {
            InitializeComponent();
            screenshot.Source = ss;
        }
    }
}
