/*
 * Login view that pushes the typed password into its view model and can open a single-sign-on
 * window. Each password change is converted from the box's SecureString to a plain string and set
 * on the bound DataContext. Opening the SSO window gives it this control's DataContext and
 * disables the control until the window's Closed handler reports any error message and re-enables
 * it.
 */
using PluginResources.helpers.behaviours;
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace PluginResources.views
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : UserControl
    {
        public Login()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The DataContext is used dynamically, so it must expose a writable Password member,
            // which is resolved at runtime.
            if (DataContext != null)
            {
                ((dynamic)DataContext).Password = SecureStringToString((sender as PasswordBox).SecurePassword);
            }
        }

        private static string SecureStringToString(SecureString value)
        {
            // The BSTR is an unmanaged copy, and the finally block frees it even when the
            // conversion throws.
            IntPtr valuePtr = Marshal.SecureStringToBSTR(value);

            try
            {
                return Marshal.PtrToStringBSTR(valuePtr);
            }
            finally
            {
                Marshal.FreeBSTR(valuePtr);
            }
        }

        private void OpenSsoWindow(object sender, RoutedEventArgs e)
        {
            if (SsoWindow.IsOpen)
            {
                return;
            }

            SsoWindow ssoWindow = new SsoWindow
            {
                DataContext = DataContext
            };

            // The handler is subscribed before Show so that closing always re-enables this
            // control.
            ssoWindow.Closed += SsoWindow_Closed;
            ssoWindow.Show();
            IsEnabled = false;
        }

        private void SsoWindow_Closed(object sender, EventArgs e)
        {
            if (sender is SsoWindow closingWindow)
            {
                string errorMessage = (string)closingWindow.GetValue(BrowserBehaviours.ErrorMessageProperty);
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    Utility.ShowError(errorMessage, "Login attempt failed");
                }
            }

            IsEnabled = true;
        }
    }
}
