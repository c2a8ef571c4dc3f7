using PluginResources.dataStructures;
using PluginResources.helpers;
using repoInterface;
using repoInterface.RepoController;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;

namespace PluginResources.viewModels
{
	internal class LoginViewModel : ViewModelBase, IModelView
	{
		private readonly StateManager stateManager;
		private DataProperties selectedServer;
		private ICommand cmdLoginPressedCommand;
		private ICommand cmdGoToForgotPasswordCommand;
		private ICommand cmdGoToSignUpCommand;
		private ICommand ssoWindowOpenedCommand;
		private ICommand loggedInSsoCommand;
		private ICommand ssoWindowClosedCommand;

		private string ssoAuthLink;
		private string ssoSessionCookie;
		private string customServerUrl;

		public LoginViewModel(StateManager stateManager)
		{
			this.stateManager = stateManager;
			LoadLogo();
		}

		private void LoadLogo()
		{
			Logo = Utility.GetResource<System.Windows.Media.Imaging.BitmapImage>("LogoFull");
		}

		internal void InitialiseData(bool autoLogin = false)
		{
			Username = "";
			Password = "";
			CustomServerUrl = "";
			RememberCred = false;
			AttemptingToLogin = false;
			var showDevServers = stateManager.Controller.IsDevVersion(stateManager.PluginVersion);

			// The list is built only once; later calls reuse it and only reset the selection.
			if (ServerList == null || ServerList.Count == 0)
			{
				ServerList = new ObservableCollection<DataProperties>
				{
					new DataProperties
					{
						Label = "alsator.io",
						Value = "https://www.alsator.io"
					},
					new DataProperties
					{
						Label = "alsator.io (Canada)",
						Value = "https://ca.alsator.io"
					}
				};

				if (showDevServers)
				{
					ServerList.Add(new DataProperties
					{
						Label = "alsator.io (Dev)",
						Value = "https://staging.dev.alsator.io"
					});
					ServerList.Add(new DataProperties
					{
						Label = "example.org",
						Value = "http://example.org"
					});
				}

				// "Other" is always last and its Value doubles as the marker that
				// CustomServerFieldVisible and SaveCredentials test for.
				ServerList.Add(new DataProperties
				{
					Label = "Other",
					Value = "Other"
				});
			}

			// Index 2 is the first dev entry, which exists only when showDevServers added it;
			// otherwise index 0. ServerList is built once, so if it was first built without dev
			// servers and showDevServers is later true, index 2 would be "Other".
			SelectedServer = showDevServers ? ServerList[2] : ServerList[0];


			// RestoreCredentials runs first even without autoLogin so saved fields are filled in;
			// the auto login only fires when both saved username and password are non-blank.
			if (RestoreCredentials() && autoLogin)
			{
				if (!string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password))
				{
					Login(true);
				}
			}
		}

		private bool CheckVersionIsSupported()
		{
			var res = RepoController.VersionCheckResult.Unsupported;

			// The callback sets this event on every path, so WaitOne below returns once the check
			// finishes; res stays Unsupported if the check reports an exception, which blocks
			// login.
			ManualResetEvent waitLock = new ManualResetEvent(false);

			stateManager.Controller.CheckVersionCompatibility(
				ServerValue,
				stateManager.PluginVersion,
				stateManager.Host,
				delegate (RepoController.VersionCheckResult versionResult, RepoWebClientException ex)
				{
					if (ex != null)
					{
						Utility.ShowError(
							"Failed to check plugin version",
							"Unexpected Error",
							ex);
					}
					else
					{
						res = versionResult;
						if (res == RepoController.VersionCheckResult.Unsupported)
						{
							Utility.ShowError(
								"Your version of alsaTor plugin is no longer supported." +
								"Please visit https://alsator.com/downloads/?tab=plugins to update",
								"Plugin Version Unsupported");
						}
						else if (res == RepoController.VersionCheckResult.OutOfDate)
						{
							var msg = string.Format(
								"A new version is available." +
								"{0}" +
								" Please visit {1} for updates." +
								"{0}" +
								" Your current version is still supported. Press OK to continue.",
								Environment.NewLine,
								"https://alsator.com/downloads/?tab=plugins");

							Utility.ShowError(
								msg,
								"Update Available");
						}
					}

					waitLock.Set();
				});


			// Blocks the calling thread until the version check callback runs; if that callback
			// were marshalled back to this same thread it would never run.
			waitLock.WaitOne();
			waitLock.Dispose();

			// OutOfDate still counts as supported: the user is told about the update but login
			// goes ahead.
			return res != RepoController.VersionCheckResult.Unsupported;
		}

		public void Login(bool autoLogin = false)
		{
			// An invalid URL never reaches the version check or the server; this matters most for
			// the free-text custom server field.
			if (IsValidUrl(ServerValue))
			{
				if (CheckVersionIsSupported())
				{
					AttemptingToLogin = true;

					stateManager.Controller.Connect(
						ServerValue,
						Username,
						Password,
						delegate (RepoWebClientException ex)
						{
							if (ex != null)
							{
								// A failed auto login wipes the saved credentials silently instead
								// of showing an error, so a stale saved password is not retried on
								// the next start.
								if (autoLogin)
								{
									ClearCredentials();
								}
								else
								{
									Utility.ShowError(
										"Failed to login",
										"Login Failed",
										ex);
								}
								AttemptingToLogin = false;
							}
							else
							{
								AfterSuccessfulLoginActions();
							}
						});
				}
			}
			else
			{
				Utility.ShowError(
					"The URL provided is not valid",
					"Login Failed");
			}
		}

		private void ClearCredentials()
		{
			// The stored values are overwritten with empty strings only when the plugin's settings
			// entry exists; the entry itself is kept.
			if (stateManager.SettingsManager.ValueExists(Utility.GetPluginName(stateManager.Host)))
			{
				stateManager.SettingsManager.SetStringValue("Host", string.Empty);
				stateManager.SettingsManager.SetStringValue("Username", string.Empty);
				stateManager.SettingsManager.SetStringValue("Password", string.Empty);
			}
		}

		private void SaveCredentials()
		{
			stateManager.SettingsManager.SetStringValue("Username", Username);
			// The password is stored only in encrypted form and decrypted in RestoreCredentials.
			stateManager.SettingsManager.SetStringValue("Password", Utility.Encrypt(Password));
			stateManager.SettingsManager.SetStringValue("Host", SelectedServer.Value);

			// The custom URL is saved only for "Other", because a listed server is fully
			// identified by its Value in "Host".
			if (SelectedServer.Value == "Other")
			{
				stateManager.SettingsManager.SetStringValue("CustomServerUrl", CustomServerUrl);
			}
		}

		private bool RestoreCredentials()
		{
			var credentialsSaved = false;
			// Assignment inside the condition: credentialsSaved takes the existence check result
			// and may be cleared again below.
			if (credentialsSaved = stateManager.SettingsManager.ValueExists(Utility.GetPluginName(stateManager.Host)))
			{
				Username = stateManager.SettingsManager.GetStringValue("Username", "");

				var encryptedPassword = stateManager.SettingsManager.GetStringValue("Password", "");
				// An empty stored password is left as is rather than passed to Decrypt.
				Password = encryptedPassword.Length > 0 ? Utility.Decrypt(encryptedPassword) : encryptedPassword;

				// Falls back to the first server when no host was stored.
				var serverName = stateManager.SettingsManager.GetStringValue("Host", ServerList[0].Value);

				try
				{
					// First throws InvalidOperationException when the saved host is not in the
					// current list, for example a dev server saved by a dev build; that case is
					// reported as no saved credentials, though the fields already read stay filled
					// in.
					SelectedServer = ServerList.First(x => x.Value == serverName);

					// Read after SelectedServer is set, because CustomServerFieldVisible depends
					// on the restored selection.
					if (CustomServerFieldVisible)
					{
						CustomServerUrl = stateManager.SettingsManager.GetStringValue("CustomServerUrl", "");
					}
				}
				catch (InvalidOperationException)
				{
					credentialsSaved = false;
				}

				// Set even when the saved host did not match, so the box stays ticked for the
				// restored username; a cleared entry has no username and leaves it unticked.
				RememberCred = !string.IsNullOrEmpty(Username);
			}

			return credentialsSaved;
		}

		/// <summary>
		/// Shared by password and SSO login; remembering is decided by the checkbox at the moment
		/// login succeeds.
		/// </summary>
		private void AfterSuccessfulLoginActions()
		{
			if (RememberCred)
			{
				SaveCredentials();
			}
			else
			{
				ClearCredentials();
			}

			stateManager.GoToModelSelect.Invoke(true);
			// Deferred so the form is reset after navigation to model select, leaving blank fields
			// if the user comes back.
			BeginInvoke(() => InitialiseData(false));
		}

		/// <summary>
		/// Validate whether a url is valid.
		/// </summary>
		private bool IsValidUrl(string url)
		{
			return Uri.TryCreate(url, UriKind.Absolute, out var uriResult)
				&& (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
		}

		/// <summary>
		/// Set the Sso auth link when the window is opened
		/// </summary>
		private void SsoWindowOpened()
		{
			stateManager.Controller.GetSsoAuthenticationLink(
				ServerValue,
				RedirectUri,
				delegate (SsoAuthData ssoData, RepoWebClientException ex)
				{
					if (ex != null)
					{
						Utility.ShowError(
							"Failed to get SSO authentication link",
							"Server Error",
							ex);
					}
					else
					{
						// Null-conditional because a successful call may still return no data;
						// both values then become null.
						SsoSessionCookie = ssoData?.sessionCookie;
						SsoAuthLink = ssoData?.link;
					}
				});
		}

		/// <summary>
		/// Clear the Sso auth link when the window is closed
		/// </summary>
		private void SsoWindowClosed()
		{
			// Clearing both lets the next open fetch a fresh link and session cookie.
			SsoSessionCookie = null;
			SsoAuthLink = null;
		}

		/// <summary>
		/// Set the username for the currently logged in Sso user. 
		/// </summary>
		private void LoggedInSso()
		{
			stateManager.Controller.SetUsername(
				delegate (RepoWebClientException ex)
				{
					if (ex != null)
					{
						Utility.ShowError(
							"Failed to fetch username",
							"Server Error",
							ex);
					}
					else
					{
						AfterSuccessfulLoginActions();
					}
				});
		}

		/// <summary>
		/// The URL of the server to connect to.
		/// </summary>
		public string ServerValue
		{
			get
			{
				// Throws if SelectedServer is still null, so this must not be read before
				// InitialiseData has run.
				return CustomServerFieldVisible ? CustomServerUrl : SelectedServer.Value;
			}
		}

		/// <summary>
		/// Handles the login button
		/// </summary>
		public ICommand LoginPressedCommand
		{
			get
			{
				if (cmdLoginPressedCommand == null)
				{
					cmdLoginPressedCommand = new RelayCommand(delegate
					{
						Login();
					},
					delegate
					{
						// Blank fields disable login, and AttemptingToLogin blocks a second press
						// while a connect is in flight.
						return Username != "" && Password != "" && !AttemptingToLogin;
					});
				}

				return cmdLoginPressedCommand;
			}
		}

		/// <summary>
		/// Go to forgot password website
		/// </summary>
		public ICommand GoToForgotPasswordCommand
		{
			get
			{
				if (cmdGoToForgotPasswordCommand == null)
				{
					cmdGoToForgotPasswordCommand = new RelayCommand(delegate
					{
						System.Diagnostics.Process.Start("https://www.alsator.io/v5/password-forgot");
					});
				}

				return cmdGoToForgotPasswordCommand;
			}
		}

		/// <summary>
		/// Go to sign up website
		/// </summary>
		public ICommand GoToSignUpCommand
		{
			get
			{
				if (cmdGoToSignUpCommand == null)
				{
					cmdGoToSignUpCommand = new RelayCommand(delegate
					{
						System.Diagnostics.Process.Start("https://www.alsator.io/v5/signup");
					});
				}

				return cmdGoToSignUpCommand;
			}
		}

		/// <summary>
		/// Called when SSO login is successful
		/// </summary>
		public ICommand LoggedInSsoCommand
		{
			get
			{
				if (loggedInSsoCommand == null)
				{
					loggedInSsoCommand = new RelayCommand(delegate
					{
						LoggedInSso();
					});
				}

				return loggedInSsoCommand;
			}
		}

		/// <summary>
		/// Sets the SSO authentication link
		/// </summary>
		public ICommand SsoWindowOpenedCommand
		{
			get
			{
				if (ssoWindowOpenedCommand == null)
				{
					ssoWindowOpenedCommand = new RelayCommand(delegate
					{
						SsoWindowOpened();
					});
				}

				return ssoWindowOpenedCommand;
			}
		}

		/// <summary>
		/// Called when the SSO window is closed
		/// </summary>
		public ICommand SsoWindowClosedCommand
		{
			get
			{
				if (ssoWindowClosedCommand == null)
				{
					ssoWindowClosedCommand = new RelayCommand(delegate
					{
						SsoWindowClosed();
					});
				}

				return ssoWindowClosedCommand;
			}
		}

		/// <summary>
		/// The title of the login view
		/// </summary>
		public string Title
		{
			get { return ""; }
		}

		/// <summary>
		/// The last username entered by the user
		/// </summary>
		public string Username { get; set; }

		/// <summary>
		/// The last password entered by the user
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Check if we are busy trying to log in
		/// </summary>
		public bool AttemptingToLogin { get; set; }

		/// <summary>
		/// Display the backbutton?
		/// </summary>
		public bool DisplayBackButton
		{
			get { return false; }
		}

		/// <summary>
		/// Remember the username and password?
		/// </summary>
		public bool RememberCred { get; set; }

		/// <summary>
		/// The ICommand(s) that fire when pressing the back button
		/// </summary>
		public ICommand Back
		{
			get { return null; }
		}

		/// <summary>
		/// The logo shown on the login screen
		/// </summary>
		public System.Windows.Media.Imaging.BitmapImage Logo { get; set; }

		/// <summary>
		/// The list of favourite servers
		/// </summary>
		public ObservableCollection<DataProperties> ServerList { get; set; }

		/// <summary>
		/// The selected server
		/// </summary>
		public DataProperties SelectedServer
		{
			get => selectedServer;
			set
			{
				// Changing the server also changes CustomServerFieldVisible and ServerValue, so
				// bindings on both are notified here.
				if (value != selectedServer)
				{
					selectedServer = value;
					OnPropertyChanged("SelectedServer");
					OnPropertyChanged("CustomServerFieldVisible");
					OnPropertyChanged("ServerValue");
				}
			}
		}

		/// <summary>
		/// Do we want to log out the user
		/// </summary>
		public bool CanLogOut
		{
			get { return false; }
		}

		/// <summary>
		/// The version of the plugin as string
		/// </summary>
		public string VersionString
		{
			get
			{
				return string.Format("Version {0}", stateManager.PluginVersion);
			}
		}

		/// <summary>
		/// The background color of the login screen
		/// </summary>
		public Brush BackgroundColor
		{
			get
			{
				return Utility.GetResource<SolidColorBrush>("TertiaryLightest");
			}
		}

		/// <summary>
		/// Toggles the visibility of the server URL
		/// </summary>
		public bool CustomServerFieldVisible
		{
			// Derived only from the selection, so it has no setter and relies on SelectedServer
			// raising its change.
			get => SelectedServer.Value == "Other";
		}

		/// <summary>
		/// The URL of the server we want to log into
		/// </summary>
		public string CustomServerUrl
		{
			get => customServerUrl;
			set
			{
				if (customServerUrl != value)
				{
					customServerUrl = value;
					OnPropertyChanged("CustomServerUrl");
					OnPropertyChanged("ServerValue");
				}
			}
		}

		/// <summary>
		/// The redirect uri we are using.
		/// </summary>
		public string RedirectUri
		{
			get { return "http://localhost/"; }
		}

		/// <summary>
		/// SSO Authentication link including query parameter
		/// </summary>
		public string SsoAuthLink
		{
			get => ssoAuthLink;
			set
			{
				if (ssoAuthLink != value)
				{
					ssoAuthLink = value;
					OnPropertyChanged("SsoAuthLink");
				}
			}
		}

		/// <summary>
		/// The session cookie used for the Sso login session
		/// </summary>
		public string SsoSessionCookie
		{
			get => ssoSessionCookie;
			set
			{
				if (ssoSessionCookie != value)
				{
					ssoSessionCookie = value;
					OnPropertyChanged("SsoSessionCookie");
				}
			}
		}
	}
}
