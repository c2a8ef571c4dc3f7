using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using PluginResources.helpers.behaviours;
using PluginResources.resources;
using PluginResources.viewModels;

namespace PluginResources.views
{
    /// <summary>
    /// Browser window for the SSO sign-in. DataContext is the LoginViewModel; the window reports a
    /// failure through the attached BrowserBehaviours.ErrorMessage on itself.
    /// </summary>
    public partial class SsoWindow : Window
    {
        private bool cookieSet;

        public SsoWindow()
        {
            InitializeComponent();
            // The host's folder is read-only, so the browser keeps its data under local app data.
            webView.CreationProperties = new CoreWebView2CreationProperties
            {
                UserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "alsaTor", "WebView2")
            };
        }

        /// <summary>
        /// Set on Initialized and cleared on Closed, so only one sign-on window is open at a time.
        /// </summary>
        public static bool IsOpen { get; private set; }

        private LoginViewModel ViewModel => (LoginViewModel)DataContext;

        private void Window_Initialized(object sender, EventArgs e)
        {
            IsOpen = true;
        }

        /// <summary>
        /// The browser is made ready before the link is asked for, so the link navigates at once.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await webView.EnsureCoreWebView2Async();
            }
            catch (Exception ex)
            {
                BrowserBehaviours.SetErrorMessage(this, ex.Message);
                Close();
                return;
            }
            webView.CoreWebView2.NavigationStarting += WebView_NavigationStarting;
            ViewModel.SsoWindowOpenedCommand.Execute(null);
        }

        /// <summary>
        /// The first navigation waits until the session cookie is set for the server. The redirect
        /// back to RedirectUri ends the sign-in: "error=N" in it maps to an SSO error message,
        /// anything else is a success.
        /// </summary>
        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            string[] cookie = (BrowserBehaviours.GetSessionCookie(webView) ?? string.Empty).Split(new[] { '=' }, 2);
            if (!cookieSet && cookie.Length == 2)
            {
                cookieSet = true;
                e.Cancel = true;
                CoreWebView2CookieManager manager = webView.CoreWebView2.CookieManager;
                manager.AddOrUpdateCookie(manager.CreateCookie(cookie[0], cookie[1], new Uri(BrowserBehaviours.GetServerUrl(webView)).Host, "/"));
                webView.CoreWebView2.Navigate(e.Uri);
                return;
            }

            if (e.Uri.StartsWith(BrowserBehaviours.GetRedirectUri(webView), StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                Match error = Regex.Match(e.Uri, @"[?&]error=(\d+)");
                if (error.Success)
                {
                    Constants.SsoErrors.ErrorCodesAndMessages.TryGetValue(int.Parse(error.Groups[1].Value), out string message);
                    BrowserBehaviours.SetErrorMessage(this, message ?? Constants.SsoErrors.ErrorCodesAndMessages[5]);
                }
                else
                {
                    ViewModel.LoggedInSsoCommand.Execute(null);
                }
                Close();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            IsOpen = false;
            ViewModel.SsoWindowClosedCommand.Execute(null);
        }
    }
}
