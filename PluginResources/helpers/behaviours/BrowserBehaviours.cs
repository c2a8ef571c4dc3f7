/*
 * Defines attached string properties that a view can bind onto a WebView2, carrying view-model
 * values into the browser control. Url is registered with a change callback, so each new value
 * from a binding or SetUrl reaches UrlChanged, which builds a Uri and assigns it to the control's
 * Source. ServerUrl, SessionCookie, RedirectUri and ErrorMessage register no callback and are read
 * back through their Get methods. Every property defaults to an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;

// Behaviours to manage inputs between View and WebView. 

namespace PluginResources.helpers.behaviours
{
    /// <summary>
    /// Attached properties for a WebView2; only Url reacts to changes, and the others are just
    /// stored values.
    /// </summary>
    class BrowserBehaviours
    {
        /// <summary>
        /// WPF calls UrlChanged only when the value differs from the previous one, so setting the
        /// same URL again does not reload the page.
        /// </summary>
        public static readonly DependencyProperty UrlProperty =
                DependencyProperty.RegisterAttached("Url", typeof(string), typeof(BrowserBehaviours), new PropertyMetadata(string.Empty, UrlChanged));

        public static string GetUrl(DependencyObject obj)
        {
            return (string)obj.GetValue(UrlProperty);
        }

        public static void SetUrl(DependencyObject obj, string value)
        {
            obj.SetValue(UrlProperty, value);
        }

        /// <summary>
        /// Navigates only when attached to a WebView2 and the value is a well-formed absolute URI;
        /// anything else, such as the default empty string, leaves the current page as it is.
        /// </summary>
        private static void UrlChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // On any element other than a WebView2 the value is still stored but has no effect.
            if (target is WebView2 webView)
            {
                // A cleared or null binding gives null here, which the next check rejects.
                string newUrl = e.NewValue as string;
                if (newUrl != null && Uri.IsWellFormedUriString(newUrl, UriKind.Absolute))
                {
                    webView.Source = new Uri(newUrl);
                }
            }
        }

        /// <summary>
        /// Without a change callback, writing this value does nothing to the control until other
        /// code reads it with GetServerUrl.
        /// </summary>
        public static readonly DependencyProperty ServerUrlProperty =
                DependencyProperty.RegisterAttached("ServerUrl", typeof(string), typeof(BrowserBehaviours), new PropertyMetadata(string.Empty));

        public static string GetServerUrl(DependencyObject obj)
        {
            return (string)obj.GetValue(ServerUrlProperty);
        }

        public static void SetServerUrl(DependencyObject obj, string value)
        {
            obj.SetValue(ServerUrlProperty, value);
        }

        public static readonly DependencyProperty SessionCookieProperty =
                DependencyProperty.RegisterAttached("SessionCookie", typeof(string), typeof(BrowserBehaviours), new PropertyMetadata(string.Empty));

        public static string GetSessionCookie(DependencyObject obj)
        {
            return (string)obj.GetValue(SessionCookieProperty);
        }

        public static void SetSessionCookie(DependencyObject obj, string value)
        {
            obj.SetValue(SessionCookieProperty, value);
        }

        public static readonly DependencyProperty RedirectUriProperty =
                DependencyProperty.RegisterAttached("RedirectUri", typeof(string), typeof(BrowserBehaviours), new PropertyMetadata(string.Empty));

        public static string GetRedirectUri(DependencyObject obj)
        {
            return (string)obj.GetValue(RedirectUriProperty);
        }

        public static void SetRedirectUri(DependencyObject obj, string value)
        {
            obj.SetValue(RedirectUriProperty, value);
        }

        public static readonly DependencyProperty ErrorMessageProperty =
                DependencyProperty.RegisterAttached("ErrorMessage", typeof(string), typeof(BrowserBehaviours), new PropertyMetadata(string.Empty));

        public static string GetErrorMessage(DependencyObject obj)
        {
            return (string)obj.GetValue(ErrorMessageProperty);
        }

        public static void SetErrorMessage(DependencyObject obj, string value)
        {
            obj.SetValue(ErrorMessageProperty, value);
        }
    }
}
