/*
 * Base for plugin window view models that keep one view model per page in a dictionary and show
 * whichever one is current through CurrentPageViewModel. A subclass fills pageViewModels in
 * InitialisePageViews, and Initialize then picks the first page. Every later navigation goes
 * through SwitchToPage, which looks pages up with GetPage and throws for a page that was never
 * added. The log-out, support and contact commands are created lazily and cached in protected
 * fields. Logging out returns to the login page and blanks the saved connection settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels;
using repoInterface;

namespace PluginResources.viewModels
{
    public abstract class PluginViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Keys for pageViewModels. A subclass need not register every value, and asking for an
        /// unregistered one makes GetPage throw.
        /// </summary>
        protected enum PageType
        {
            LOGIN,
            MODEL_SELECT,
            TICKETS,
            TICKET_DETAILS,
            NEW_TICKET,
            EXPORT_FILE,
        };

        /// <summary>
        /// Supplies the controller, host and settings manager that logging out relies on.
        /// </summary>
        internal StateManager stateManager;

        protected IModelView currentPageViewModel;

        protected Dictionary<PageType, IModelView> pageViewModels;

        protected RelayCommand cmdGoToSupport;
        protected RelayCommand cmdGoToContactUs;
        protected RelayCommand cmdLogOut;

        protected abstract void InitialisePageViews();

        /// <summary>
        /// The order matters: pages must be in pageViewModels before SetStartingPage runs, because
        /// it switches pages through GetPage.
        /// </summary>
        protected void Initialize()
        {
            InitialisePageViews();
            SetStartingPage();
        }

        /// <summary>
        /// Override this method to perform optimisations, by 
        /// opening the page the user wants to see first
        /// </summary>
        protected virtual void SetStartingPage()
        {
            // Requires the LOGIN entry to be a LoginViewModel; with any other type the as-cast
            // yields null and the InitialiseData call throws.
            SwitchToPage(PageType.LOGIN);
            (CurrentPageViewModel as LoginViewModel).InitialiseData(true);
        }

        protected void LogOutUser()
        {
            stateManager.Controller.LogOut(
                () =>
                {
                    // The page switch and the clearing of settings run inside the action queued
                    // through BeginInvoke, not directly in the logout callback.
                    this.BeginInvoke(() =>
                        {
                            SwitchToPage(PageType.LOGIN);
                            // Host, Username and Password are blanked only when a setting keyed by
                            // this plugin's name already exists; otherwise nothing is written.
                            if (stateManager.SettingsManager.ValueExists(Utility.GetPluginName(stateManager.Host)))
                            {
                                stateManager.SettingsManager.SetStringValue("Host", string.Empty);
                                stateManager.SettingsManager.SetStringValue("Username", string.Empty);
                                stateManager.SettingsManager.SetStringValue("Password", string.Empty);
                            }
                        }
                    );
                });
        }

        public IModelView CurrentPageViewModel
        {
            get { return currentPageViewModel; }
            set
            {
                // Reference comparison: assigning the page already shown raises no
                // PropertyChanged.
                if (currentPageViewModel != value)
                {
                    currentPageViewModel = value;
                    OnPropertyChanged("CurrentPageViewModel");
                }
            }
        }

        protected void RefreshModelList()
        {
            // Does nothing when the subclass registered no model-select page, so callers need no
            // check of their own.
            if (pageViewModels.ContainsKey(PageType.MODEL_SELECT))
            {
                (GetPage(PageType.MODEL_SELECT) as ModelSelectViewModel).FetchTeamspacesList(false);
            }
        }

        protected void ViewModelSelect(bool refreshModelList)
        {
            if (refreshModelList)
            {
                RefreshModelList();
            }
            SwitchToPage(PageType.MODEL_SELECT);
        }

        protected void SwitchToPage(PageType page)
        {
            CurrentPageViewModel = GetPage(page);
        }

        protected IModelView GetPage(PageType page)
        {
            if (pageViewModels.ContainsKey(page))
            {
                return pageViewModels[page];
            }

            // For example, asking for EXPORT_FILE when it was never added throws with the message
            // "Page EXPORT_FILE was not instantiated".
            throw new RepoWebClientException("Page " + Enum.GetName(typeof(PageType), page) + " was not instantiated");
        }

        public ICommand GoToSupport
        {
            get
            {
                // Created on the first read and reused from cmdGoToSupport afterwards; the command
                // parameter is ignored and Process.Start is given a fixed web address.
                return cmdGoToSupport ?? (cmdGoToSupport = new RelayCommand(
                                              x =>
                                              {
                                                  Process.Start("https://vendor.example/support/");
                                              }));
            }
        }

        public ICommand GoToContactUs
        {
            get
            {
                // Same lazy caching as the support command, this time in cmdGoToContactUs, opening
                // a different fixed web address.
                return cmdGoToContactUs ?? (cmdGoToContactUs = new RelayCommand(
                                                x =>
                                                {
                                                    Process.Start("https://vendor.example/contact/");
                                                }));
            }
        }

        public ICommand LogOut
        {
            get
            {
                // Same lazy caching; executing it starts LogOutUser, whose page switch happens
                // only once the controller's logout callback fires.
                return cmdLogOut ?? (cmdLogOut = new RelayCommand(
                                        x =>
                                        {
                                            LogOutUser();
                                        }));
            }
        }

  
    }
}
