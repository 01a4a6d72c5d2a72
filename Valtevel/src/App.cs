/*
 * Bootstraps the Xamarin.Forms app: it registers page/page-model pairs and services in the shared
 * FreshIOC container, does one-time process-wide setup behind a static flag, and then picks the
 * first screen based on whether a session id is stored. Session state moves between RestRpcService
 * and UserInfoStorage through two event handlers. A new session id is saved, while an
 * authentication failure clears it and returns to the login screen. Registration must run before
 * the session restore and the launch-page choice, because both resolve UserInfoStorage from the
 * container.
 */
using System.Net;
using Xamarin.Forms;

using Rg.FreshMvvm.Extensions;
using DLToolkit.Forms.Controls;

using Valtevel.Abstractions.Ui;
using Valtevel.Services.Rest;
using Valtevel.Services.Storages;
using Valtevel.Services.Ui;
using Valtevel.Abstractions.Contracts;
using Rg.Forms.FreshMvvm.Views.Pages;
using Rg.Forms.Interfaces.Contracts.Services.Device;
using Rg.FreshMvvm;
using Valtevel.Enums.Rest;
using Valtevel.ViewModels.Pages;
using Valtevel.ViewModels.PopupPages;
using Valtevel.Views.Pages;
using Valtevel.Views.PopupPages;
using Valtevel.Models.TabBar;
using Valtevel.Services.RestRpc;
using Valtevel.Models.RestRpc;
using Valtevel.Services.Analytics;
using FreshMvvm;

namespace Valtevel
{
    public partial class App: Application
    {
        /// <summary>
        /// Static so it outlives any single App instance; without it a recreated App would
        /// subscribe the RestRpcService events again and each handler would run more than once per
        /// event.
        /// </summary>
        private static bool                     _isInitialized;
        /// <summary>
        /// Every App instance registers into and resolves from this one static container.
        /// </summary>
        private IFreshIOC                       _Container
        {
            get { return FreshIOC.Container; }
        }

        public App()
        {
            InitializeComponent();
            RgFreshMvvm.Init();
            // Pages and services are registered on every construction, before anything below
            // resolves them.
            RegisterPages();
            RegisterServices();
            if (!_isInitialized)
            {
                FlowListView.Init();
                // Hands any stored session id to RestRpcService so later requests reuse the saved
                // session.
                InitializeRestService();
                RestRpcService.RequestError += OnRestRpcError;
                RestRpcService.SessionIdChanged += OnSessionIdChanged;
                _isInitialized = true;
            }
            SetLaunchPage();
        }

        private void RegisterPages()
        {
            _Container.RegisterPageModel<LoginPageModel, LoginPage>();
            _Container.RegisterPageModel<CategoriesPageModel, CategoriesPage>();
            _Container.RegisterPageModel<SettingsPageModel, SettingsPage>();
            _Container.RegisterPageModel<ChannelsPageModel, ChannelsPage>();
            _Container.RegisterPageModel<PlayerPageModel, PlayerPage>();
            _Container.RegisterPageModel<RequestPinPopupPageModel, RequestPinPopupPage>();
        }

        private void RegisterServices()
        {
            _Container.Register<AuthRestService, AuthRestService>().AsSingleton();
            _Container.Register<MediaRestService, MediaRestService>().AsSingleton();
            _Container.Register<UserInfoRestService, UserInfoRestService>().AsSingleton();
            _Container.Register<UserInfoStorage, UserInfoStorage>().AsSingleton();
            _Container.Register<IDialogs, AcrUserDialogs>().AsSingleton();
            _Container.Register<PlaylogRestService, PlaylogRestService>().AsSingleton();
            _Container.Register<ChannelStatisticsService, ChannelStatisticsService>().AsSingleton();
            // Platform implementations come from DependencyService and are registered as the
            // instances resolved at this moment.
            _Container.Register<IDeviceInfo>(DependencyService.Get<IDeviceInfo>());
            _Container.Register<IEmailService>(DependencyService.Get<IEmailService>());
            _Container.Register<IDeviceOrientationService>(DependencyService.Get<IDeviceOrientationService>());
            _Container.Register<IStatusBarVisibilityHelper>(DependencyService.Get<IStatusBarVisibilityHelper>());
        }

        private void SetLaunchPage()
        {
            // A null or empty session id leads to login. Any other value goes straight to the tabs
            // without checking it with the server; an expired session is handled later in
            // OnRestRpcError.
            if (string.IsNullOrEmpty(_Container.Resolve<UserInfoStorage>().SessionId))
            {
                SetLoginPage();
            }
            else
            {
                SetMainPage();
            }
        }

        public void SetMainPage()
        {
            var orientationpage = new FreshRgOrientationPage();

            var navigationpage = new MainTabbedNavigationPage();
            // Tabs without setup pass null as the initializer.
            navigationpage.AddPage<CategoriesPageModel>(
                new TabContext(Valtevel.Resources.AppResources.Categories, "home.png", "home_selected.png")
                , null
                , isNavigation: true);

            // The favorites and search tabs share ChannelsPageModel, and each initializer sets the
            // flag that tells the two instances apart.
            navigationpage.AddPage<ChannelsPageModel>(
                new TabContext(Valtevel.Resources.AppResources.Favorites, "heart.png", "heart_selected.png")
                , model => model.IsFavorites = true
                , isNavigation: true);

            navigationpage.AddPage<ChannelsPageModel>(
                new TabContext(Valtevel.Resources.AppResources.Search, "magnifier.png", "magnifier_selected.png")
                , model => model.IsSearch = true
                , isNavigation: true);

            navigationpage.AddPage<SettingsPageModel>(
                new TabContext(Valtevel.Resources.AppResources.Settings, "settings.png", "settings_selected.png")
                , null
                , isNavigation: true);

            orientationpage.CurrentPage = navigationpage;

            MainPage = orientationpage;
        }

        public void SetLoginPage()
        {
            var orientationpage = new FreshRgOrientationPage();
            // Wrapping the login page in a navigation container lets its page model push further
            // pages.
            var loginpage = FreshPageModelResolver.ResolvePageModel<LoginPageModel>();

            orientationpage.CurrentPage = new FreshNavigationContainer(loginpage);

            MainPage = orientationpage;
        }

        private void InitializeRestService()
        {
            var sessionid       = _Container.Resolve<UserInfoStorage>().SessionId;

            if (!string.IsNullOrEmpty(sessionid))
            {
                RestRpcService.SetSessionId(sessionid);
            }
        }

        private void OnRestRpcError(RestRpcRequest request, RestRpcError error, HttpStatusCode statuscode)
        {
            var messagedialog   = FreshIOC.Container.Resolve<IDialogs>();
            var userinfostorage = _Container.Resolve<UserInfoStorage>();

            // Unknown errors show the server's message. AuthenticationFailure logs the user out.
            // Any other code, or a null error, shows nothing here.
            if (error != null && error.CodeName == RestErrorCodes.Unknown)
            {
                messagedialog.ShowAlert(error.Message, Valtevel.Resources.AppResources.Error, null);
            }
            else if (error?.CodeName == RestErrorCodes.AuthenticationFailure)
            {
                // Clearing the stored id first means a later launch also starts at login. The page
                // is swapped on App.Current, because the instance that subscribed the handler may
                // not be the one on screen.
                userinfostorage.SessionId = null;
                ((App)Current).SetLoginPage();
            }

            // This check runs regardless of the error branch above, so a timeout can show its own
            // alert alongside an error alert.
            if (statuscode == HttpStatusCode.RequestTimeout)
            {
                messagedialog.ConnectionFailureAlert();
            }
        }

        private void OnSessionIdChanged(string oldsessionid, string newsessionid)
        {
            // Keeps storage in step with RestRpcService so the next launch picks the right first
            // page.
            _Container.Resolve<UserInfoStorage>().SessionId = newsessionid;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
