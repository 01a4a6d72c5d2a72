/*
 * Lets the user change the PIN of the first profile whose age limit is 18 or more. Each appearance
 * reloads the profiles and sets ContentState to loading, no data, normal or error. That load also
 * fills _currentProfile, which validation and sending rely on. Sending checks the old PIN against
 * the profile, where an empty stored PIN counts as DefaultPin, and requires two matching,
 * non-empty new entries. After a successful update the new PIN is recorded locally and the fields
 * are cleared, and leaving the page resets the state to loading and clears the entries.
 */
using System.Linq;
using System.Windows.Input;
using Valtevel.Abstractions.Ui;
using Valtevel.Models.RestRpc;
using Valtevel.Models.UserInfo;
using Valtevel.Resources;
using Valtevel.Services.Rest;
using Valtevel.ViewModels.Pages.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Rg.Forms.Enumerables.StateContainer;

namespace Valtevel.ViewModels.Pages
{
    public class SettingsPageModel : TabbedChildPageModel
    {
        #region Constants

        /// <summary>
        /// Old PIN expected when the profile's stored password is null or empty.
        /// </summary>
        private const string DefaultPin = "0000";

        #endregion

        #region Abstractions

        private readonly UserInfoRestService _userInfoRestService;
        private readonly IDialogs _userDialogs;

        #endregion

        #region Commands

        public ICommand UpdateCommand { get; }

        public ICommand SendPinCommand { get; }

        #endregion

        #region Properies

        public States ContentState
        {
            get { return _contentState; }
            set
            {
                if (_contentState == value)
                    return;
                _contentState = value;
                RaisePropertyChanged();
            }
        }

        public string CurrentPin
        {
            get { return _currentPin; }
            set
            {
                if (string.Equals(_currentPin, value))
                    return;
                _currentPin = value;
                RaisePropertyChanged();
            }
        }

        public string NewPin
        {
            get { return _newPin; }
            set
            {
                if (string.Equals(_newPin, value))
                    return;
                _newPin = value;
                RaisePropertyChanged();
            }
        }

        public string RetryPin
        {
            get { return _retryPin; }
            set
            {
                if (string.Equals(_retryPin, value))
                    return;
                _retryPin = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Fields

        private States _contentState;
        private ProfileModel _currentProfile;
        private string _currentPin;
        private string _newPin;
        private string _retryPin;

        #endregion

        #region Constructors

        public SettingsPageModel(
            UserInfoRestService userInfoRestService, 
            IDialogs userDialogs)
        {
            _userInfoRestService = userInfoRestService;
            _userDialogs = userDialogs;

            // Update re-runs the profile load, the same path each appearance takes.
            UpdateCommand = new Command(UpdateCurrentPin);
            SendPinCommand = new Command(SendNewPin);
        }

        #endregion

        #region Methods
        
        #region Lifecycle

        protected override void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            UpdateCurrentPin();
        }

        protected override void ViewIsDisappearing(object sender, System.EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            // Returns to loading with blank entries, so the next appearance shows no stale state
            // before its reload finishes.
            ContentState = States.Loading;
            ResetAllFields();
        }

        #endregion

        #region PIN Handle

        private async void UpdateCurrentPin()
        {
            ContentState = States.Loading;
            var response = await _userInfoRestService.GetProfiles();
            if (response.IsSuccess)
            {
                var profilesList = response.Response.Result;
                // The first profile with an age limit of 18 or more is the one whose PIN is
                // managed here. With none there is no PIN to change, and no data is shown.
                ProfileModel profile = profilesList?.FirstOrDefault(model => model.AgeLimit >= 18);
                _currentProfile = profile;
                ContentState = profile == null ? States.NoData : States.Normal;
            }
            else
            {
                // A reply with status OK that is not a success counts as no data. Every other
                // failure is shown as an error.
                ContentState = response.StatusCode == System.Net.HttpStatusCode.OK && !response.IsSuccess ? States.NoData : States.Error;
            }
        }

        private async void SendNewPin()
        {
            if (!IsValid())
                return;
            _userDialogs.ShowLoading(null);
            var response = await _userInfoRestService.UpdateProfile(_currentProfile.Id, NewPin);
            _userDialogs.HideLoading();
            if (response.IsSuccess)
            {
                // Keeps the cached profile in step, so a further change on this page checks
                // against the new PIN without a reload.
                _currentProfile.Password = NewPin;
                _userDialogs.ShowSuccess(AppResources.PinChanged, 2000);
                ResetAllFields();
            }
        }

        private bool IsValid()
        {
            // Checks run in order and stop at the first failure, each one showing its own alert.
            string currentPin = string.IsNullOrEmpty(_currentProfile.Password) ? DefaultPin : _currentProfile.Password;
            if (CurrentPin != currentPin)
            {
                ShowErrorMessage(AppResources.OldPinIsNotCorrect);
                return false;
            }
            if (string.IsNullOrEmpty(NewPin) || string.IsNullOrEmpty(RetryPin))
            {
                ShowErrorMessage(AppResources.PinCanNotBeNull);
                return false;
            }
            if (NewPin != RetryPin)
            {
                ShowErrorMessage(AppResources.PinsIsNotEquals);
                return false;
            }
            return true;
        }

        private void ShowErrorMessage(string text)
        {
            _userDialogs.ShowAlert(text);
        }

        private void ResetAllFields()
        {
            RetryPin = NewPin = CurrentPin = null;
        }

        #endregion
        #endregion
    }
}
