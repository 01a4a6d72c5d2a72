/*
 * Backs a login and registration screen. Logging in sends the login, the password and a device id
 * built from the device Udid and the login to AuthRestService. On success it stores that id, sets
 * the RPC session id and swaps the app's main page; on failure it shows an alert. The registration
 * side loads operators into OperatorsNames and mails the entered name, email and phone to a
 * configured address. SelectedOperatorName falls back to the server's default operator. Picking
 * the "do not see your provider" entry opens a prompt whose answer is added to the list and
 * selected.
 */
using Valtevel.Abstractions.Contracts;
using Valtevel.Abstractions.Ui;
using Valtevel.Enums.Rest;
using Valtevel.Models.Operators;
using Valtevel.Models.Rest.Auth;
using Valtevel.Resources;
using Valtevel.Services.Rest;
using Valtevel.Utils.UserHelpers;
using Valtevel.ViewModels.Pages.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Valtevel.ViewModels.Pages
{
    public class LoginPageModel : BasePageModel
    {
        #region Private properties

        private readonly AuthRestService _authRestService;
        private readonly Services.Storages.UserInfoStorage _userInfoStorage;
        private readonly IDialogs _dialogs;
        private readonly IDeviceInfo _deviceInfo;
        private readonly IEmailService _emailService;
        /// <summary>
        /// Becomes true only after GetOperators succeeds in UpdateRegistrationInfo; nothing shown
        /// here reads it.
        /// </summary>
        private bool _optionsIsLoaded;
        private string _selectedOperatorName;
        /// <summary>
        /// The operator name the server marks as selected; SelectedOperatorName returns it whenever
        /// no name of its own is set.
        /// </summary>
        private string _defaultSelectedOperatorName;
        private bool _isRegistration;
        private string _login;
        private string _password;
        private List<OperatorModel> _operators;
        private ObservableCollection<string> _operatorsNames;
        private string _fullName;
        private string _email;
        private string _phoneNumber;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets is registration
        /// </summary>
        public bool IsRegistration
        {
            get
            {
                return _isRegistration;
            }
            set
            {
                // Every setter here returns early on an equal value, so PropertyChanged fires only
                // on a real change.
                if (_isRegistration == value)
                {
                    return;
                }

                _isRegistration = value;
                RaisePropertyChanged(nameof(IsRegistration));
            }
        }

        /// <summary>
        /// Gets or sets login
        /// </summary>
        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                if (string.Equals(_login, value, StringComparison.Ordinal))
                {
                    return;
                }

                _login = value;
                RaisePropertyChanged(nameof(Login));
            }
        }

        /// <summary>
        /// Gets or sets password
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                {
                    return;
                }

                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// Gets or sets operators list
        /// </summary>
        [Obsolete("Is not used now")]
        public List<OperatorModel> Operators
        {
            get
            {
                return _operators;
            }
            set
            {
                // For a List this compares references, so assigning a new list with the same items
                // still raises a change.
                if (Equals(_operators, value))
                {
                    return;
                }

                _operators = value;
                RaisePropertyChanged(nameof(Operators));
            }
        }

        /// <summary>
        /// Gets or sets operators name
        /// </summary>
        public ObservableCollection<string> OperatorsNames
        {
            get
            {
                return _operatorsNames;
            }
            set
            {
                // Only replacing the collection raises PropertyChanged here; inserts into the
                // current collection notify through its own CollectionChanged event.
                if (Equals(_operatorsNames, value))
                {
                    return;
                }

                _operatorsNames = value;
                RaisePropertyChanged(nameof(OperatorsNames));
            }
        }

        /// <summary>
        /// Gets or sets selected operator
        /// </summary>
        public string SelectedOperatorName
        {
            get
            {
                // A null or empty selection, such as an empty prompt answer, shows the server
                // default instead, which may itself be null.
                return string.IsNullOrEmpty(_selectedOperatorName) ? _defaultSelectedOperatorName : _selectedOperatorName;
            }
            set
            {
                if (string.Equals(_selectedOperatorName, value, StringComparison.Ordinal))
                {
                    return;
                }

                // The prompt runs without being awaited, so this entry is stored first and
                // ShowProviderEnterPrompt later replaces it with the typed name.
                if (value == AppResources.DoNotSeeYourProvider)
                {
                    ShowProviderEnterPrompt();
                }

                _selectedOperatorName = value;
                RaisePropertyChanged(nameof(SelectedOperatorName));
            }
        }

        /// <summary>
        /// Gets or sets full name
        /// </summary>
        public string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                if (string.Equals(_fullName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _fullName = value;
                RaisePropertyChanged(nameof(FullName));
            }
        }

        /// <summary>
        /// Gets or sets email
        /// </summary>
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                {
                    return;
                }

                _email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// Gets or sets phone number
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                _phoneNumber = value;
                RaisePropertyChanged(nameof(PhoneNumber));
            }
        }

        /// <summary>
        /// Gets tab button clicked command
        /// </summary>
        public ICommand TabButtonClicked { get; }

        /// <summary>
        /// Gets login command
        /// </summary>
        public ICommand LoginCommand { get; }

        /// <summary>
        /// Gets registration command
        /// </summary>
        public ICommand RegistrationCommand { get; }

        #endregion

        #region Constructors

        public LoginPageModel(
            AuthRestService authRestService, Services.Storages.UserInfoStorage userInfoStorage,
            IDialogs dialogs, IDeviceInfo deviceInfo, IEmailService emailService)
        {
            _authRestService = authRestService;
            _userInfoStorage = userInfoStorage;
            _dialogs = dialogs;
            _deviceInfo = deviceInfo;
            _emailService = emailService;
            // The view passes true for the registration tab and false for the login tab.
            TabButtonClicked = new Command<bool>(OnTabButtonClick);
            LoginCommand = new Command(OnLogin);
            RegistrationCommand = new Command(OnRegistration);
        }

        #endregion

        #region Public methods

        public override void Init(object initData)
        {
            base.Init(initData);
            // The toolbar is hidden only after base.Init has run.
            IsToolbarShow = false;
        }

        #endregion
        
        #region Private helpers

        private void OnTabButtonClick(bool isRegistration)
        {
            IsRegistration = isRegistration;
            // A phone field holding only "+7" is cleared on leaving registration, while a number
            // the user typed further is kept.
            if (PhoneNumber == "+7" && !isRegistration)
            {
                PhoneNumber = null;
            }
        }

        private async void OnLogin()
        {
            // The loading dialog is hidden right after the call returns, before the result is
            // checked, so it closes on both success and failure.
            _dialogs.ShowLoading(AppResources.Authorization);
            // The same id is stored in UserInfoStorage below only if login succeeds.
            var userPersonalUdid = DeviceInfoHelper.GenerateUserPersonalUdid(_deviceInfo.Udid, Login);
            var restResult = await _authRestService.RegisterTerminal(Login, Password, userPersonalUdid);
            _dialogs.HideLoading();

            if (restResult.IsSuccess)
            {
                AuthenticationRestResponse result = restResult.Response.Result;
                // The device id is saved and the session id set before SetMainPage, so the main
                // page starts with both in place.
                _userInfoStorage.DeviceId = userPersonalUdid;
                Services.RestRpc.RestRpcService.SetSessionId(result.SessionId);
                ((App)Application.Current).SetMainPage();
            }
            else
            {
                // This request sends no events, so its failures are told here: wrong credentials,
                // a server message, or a connection failure.
                RestErrorCodes? errorCode = restResult.Response?.Error?.CodeName;
                // The checks run in order: a credential failure gets its own text, any other
                // server error shows the server's message, and a timeout with no error body shows
                // the connection alert. Any other failure shows nothing.
                if (errorCode == RestErrorCodes.AuthenticationFailure)
                {
                    _dialogs.ShowAlert(AppResources.LoginOrPasswordIsNotCorrect, AppResources.Error, null);
                }
                else if (restResult.Response?.Error != null)
                {
                    _dialogs.ShowAlert(restResult.Response.Error.Message, AppResources.Error, null);
                }
                else if (restResult.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                {
                    _dialogs.ConnectionFailureAlert();
                }
            }
        }

        private void OnRegistration()
        {
            // One "label: value" line per field, so empty fields still appear with an empty value.
            string message = $"{AppResources.FullNameAbbreviation}: {FullName}\n" +
                             $"Email: {Email}\n" +
                             $"{AppResources.Phone}: {PhoneNumber}\n";

            // SendEmail returns false when mail cannot be sent, and the user is told mail is not
            // configured; success shows no message.
            var sendIsSuccess = _emailService.SendEmail(Config.DefaultRegistrationEmail, "Registration user: " + FullName, message);

            if (!sendIsSuccess)
            {
                _dialogs.ShowAlert(AppResources.MailIsNotConfigured, AppResources.Error, null);
            }
        }

        private async void ShowProviderEnterPrompt()
        {
            var result = await _dialogs.ShowEnterProviderPrompt();

            if (!string.IsNullOrEmpty(result))
            {
                // A null Operators list also passes this check, because null != 0 is true.
                if (Operators?.Count != 0)
                {
                    // Index 0 holds the "do not see your provider" entry. When the first operator
                    // has Id 0, the name goes after it, at index 2; otherwise it goes at index 1.
                    // For example, ["Don't see", "A"(Id 0), "B"] becomes ["Don't see", "A", typed,
                    // "B"].
                    if (Operators?.FirstOrDefault()?.Id == 0)
                    {
                        OperatorsNames.Insert(2, result);
                    }
                    else
                    {
                        OperatorsNames.Insert(1, result);
                    }
                }
            }

            // This runs even for an empty or cancelled answer, which clears the selection so the
            // getter falls back to the default operator.
            SelectedOperatorName = result;
        }

        private async void UpdateRegistrationInfo()
        {
            // We waited while the page animation ends to optimize loading 
            await Task.Delay(300);
            // The loading dialog is shown with no text.
            _dialogs.ShowLoading(null);
            // The call waits 300 ms first so the page animation can finish.
            var restResult = await _authRestService.GetOperators();
            if (restResult.IsSuccess)
            {
                OperatorsRestResponse result = restResult.Response.Result;
                // Setting Operators raises its change notification even though the property is
                // marked obsolete.
                Operators = result.Operators;

                // With no operator list only the "do not see your provider" entry is listed.
                var operatorsAsString = Operators?.Select(model => model.Name).ToList() ?? new List<string>();
                operatorsAsString?.Insert(0, AppResources.DoNotSeeYourProvider);
                // A new collection replaces the old one, which also drops any names added earlier
                // through the provider prompt.
                OperatorsNames = new ObservableCollection<string>(operatorsAsString);

                if (result.SelectedOperatorId.HasValue)
                {
                    // First throws if no operator in the list has SelectedOperatorId, so the
                    // server must send a matching operator.
                    _defaultSelectedOperatorName = result.Operators
                        .First(model => model.Id == result.SelectedOperatorId)
                        .Name;

                    // This goes through the setter, so it raises SelectedOperatorName only if the
                    // stored name actually changes.
                    SelectedOperatorName = _defaultSelectedOperatorName;
                }

                _optionsIsLoaded = true;
            }

            // The loading dialog is hidden whether or not the request succeeded.
            _dialogs.HideLoading();

            // Any status other than OK switches the screen back to the login tab, even if
            // IsSuccess was true.
            if (restResult.StatusCode != System.Net.HttpStatusCode.OK)
            {
                // close registration tab
                IsRegistration = false;
            }
        }

        #endregion
    }
}
