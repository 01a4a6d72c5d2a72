/*
 * Asks for a PIN and reports to an awaiting caller whether it was entered correctly. Init makes a
 * fresh completion source, and the caller then awaits GetResult. The PIN checked is the password
 * of the first profile with an age limit of 18 or more, or a configured default. Close, back, a
 * background tap or a failed profile load all finish with false. Failed attempts are counted in
 * UserInfoStorage, and enough of them lock entry for an hour.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Valtevel.Abstractions.Ui;
using Valtevel.Extensions.Popup;
using Valtevel.Models.RestRpc;
using Valtevel.Models.UserInfo;
using Valtevel.Resources;
using Valtevel.Services.Rest;
using Valtevel.Services.Storages;
using Valtevel.ViewModels.PopupPages.Base;
using Rg.Forms.Enumerables.StateContainer;
using Xamarin.Forms;

namespace Valtevel.ViewModels.PopupPages
{
    public class RequestPinPopupPageModel : PopupPageModelBase
    {
        private readonly UserInfoStorage _userInfoStorage;
        private readonly UserInfoRestService _userInfoRestService;
        private readonly IDialogs _dialogs;

        /// <summary>
        /// Only GetResult awaits this source, and only ClosePopup completes it, through SetResult.
        /// </summary>
        private TaskCompletionSource<bool> _completionSource;

        /// <summary>
        /// Null until profiles load, or when no profile matches; VerifyPin then checks the default
        /// PIN.
        /// </summary>
        private ProfileModel _currentProfile;

        private States _dataState;
        private string _enteredPinCode;
        private DateTime _repeatPinCodeTime;

        private ICommand _closeCommand;
        private ICommand _verifyPinCommand;

        public States DataState
        {
            get => _dataState;
            set
            {
                if (_dataState == value)
                    return;

                _dataState = value;
                RaisePropertyChanged(nameof(DataState));
            }
        }

        public string EnteredPinCode
        {
            get => _enteredPinCode;
            set
            {
                if (string.Equals(_enteredPinCode, value, StringComparison.Ordinal))
                    return;

                _enteredPinCode = value;
                RaisePropertyChanged(nameof(EnteredPinCode));
            }
        }

        /// <summary>
        /// Prefix shown before the lockout countdown.
        /// </summary>
        public string TimeOutText => $"{AppResources.ThePinCodeReplayLimitWasExceeded}. {AppResources.TheNextAttemptToEnterCanBeDoneThrough}: ";

        /// <summary>
        /// Remaining lockout time, stored as an offset from DateTime's zero value, so its
        /// time-of-day part reads as the countdown. For example, 30 minutes left reads as 00:30.
        /// </summary>
        public DateTime CanRepeatTime
        {
            get => _repeatPinCodeTime;
            set
            {
                if (Equals(_repeatPinCodeTime, value))
                    return;

                _repeatPinCodeTime = value;
                RaisePropertyChanged(nameof(CanRepeatTime));
            }
        }

        public ICommand CloseCommand
        {
            get => _closeCommand;
            set
            {
                if (Equals(_closeCommand, value))
                    return;

                _closeCommand = value;
                RaisePropertyChanged(nameof(CloseCommand));
            }
        }

        public ICommand VerifyPinCommand
        {
            get => _verifyPinCommand;
            set
            {
                if (Equals(_verifyPinCommand, value))
                    return;

                _verifyPinCommand = value;
                RaisePropertyChanged(nameof(VerifyPinCommand));
            }
        }

        public RequestPinPopupPageModel(UserInfoStorage userInfoStorage, UserInfoRestService userInfoRestService, IDialogs dialogs)
        {
            _userInfoStorage = userInfoStorage;
            _userInfoRestService = userInfoRestService;
            _dialogs = dialogs;

            CloseCommand = new Command(OnClose);
            VerifyPinCommand = new Command(VerifyPin);
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // A caller still waiting from an earlier showing receives false before its source is
            // replaced.
            _completionSource?.TrySetResult(false);
            _completionSource = new TaskCompletionSource<bool>();
        }

        public override bool OnBackButtonPressed()
        {
            // Prevent default back button implementation
            ClosePopup();
            // Returning true marks the back press as handled, so the popup is closed only through
            // ClosePopup and a result is always set.
            return true;
        }

        public override bool OnBackgroundClicked()
        {
            var backgroundClicked = base.OnBackgroundClicked();

            // Closes only when the page allows background closing; the flag is also returned to
            // the caller.
            if (backgroundClicked)
            {
                ClosePopup();
            }

            return backgroundClicked;
        }

        /// <summary>
        /// Runs as async void, so GetResult does not wait for it. DataState stays Loading until
        /// profiles arrive. A failed response closes the popup, which gives the caller false.
        /// </summary>
        private async void UpdateProfileInfo()
        {
            DataState = States.Loading;
            var response = await _userInfoRestService.GetProfiles();

            if (response.IsSuccess)
            {
                // Result may be null, which leaves _currentProfile null.
                _currentProfile = response.Response.Result?
                    .FirstOrDefault(model => model.AgeLimit >= 18);
                DataState = States.Normal;
            }
            else
            {
                ClosePopup();
            }
        }

        private void OnClose()
        {
            ClosePopup();
        }

        private async void ClosePopup(bool result = false)
        {
            // The page is removed before the result is set, so the awaiting caller resumes only
            // after the popup is gone.
            await CoreMethods.RemovePopupPage(this);

            SetResult(result);
        }

        /// <summary>
        /// Call this after Init. If a stored lockout is still running, it shows the countdown in
        /// the error state and skips loading profiles. Either way it waits until the popup closes.
        /// </summary>
        public async Task<bool> GetResult()
        {
            var repeatPinCodeTime = _userInfoStorage.RepeatPinCodeTime;
            if (repeatPinCodeTime > DateTime.Now)
            {
                CanRepeatTime = new DateTime().Add(repeatPinCodeTime.Subtract(DateTime.Now));
                DataState = States.Error;
                return await _completionSource.Task;
            }

            UpdateProfileInfo();

            return await _completionSource.Task;
        }

        private void SetResult(bool result)
        {
            // TrySetResult ignores later calls, so only the first close after Init decides the
            // result.
            _completionSource?.TrySetResult(result);
        }

        public void VerifyPin()
        {
            // The attempt counter resets once the last entry is more than 10 minutes old. For
            // example, a last entry at 12:00 resets the counter at 12:11.
            if (_userInfoStorage.LastEnterPinCode < DateTime.Now.AddMinutes(-10))
            {
                _userInfoStorage.RepeatPinCodeCount = 0;
            }

            var repeatCount = _userInfoStorage.RepeatPinCodeCount;
            // A null or empty password falls back to Config.DefaultPinCode.
            var checkValue = string.IsNullOrEmpty(_currentProfile?.Password) ? Config.DefaultPinCode : _currentProfile.Password;
            if (EnteredPinCode == checkValue)
            {
                _userInfoStorage.RepeatPinCodeCount = 0;
                ClosePopup(true);
                return;
            }

            repeatCount++;
            // A hint alert shows only when the count exactly equals the warning threshold. The
            // lockout branch runs at or above the maximum, and every other miss gets the plain
            // "incorrect" alert.
            if (repeatCount == Config.MaxPinRepeatCountBeforeWarning)
            {
                _dialogs.ShowAlert(AppResources.IfYouForgotYourPin);
            }
            else if (repeatCount >= Config.MaxPinRepeatCount)
            {
                // Locks entry for one hour and restarts the counter from 0. The lock time is
                // persisted, so GetResult restores the countdown the next time the popup opens.
                var repeatTime = DateTime.Now.AddHours(1);
                repeatCount = 0;
                _userInfoStorage.RepeatPinCodeTime = repeatTime;
                CanRepeatTime = new DateTime().Add(repeatTime.Subtract(DateTime.Now));
                DataState = States.Error;
            }
            else
            {
                _dialogs.ShowAlert(AppResources.PinCodeEnteredIncorrectly);
            }

            // Saving the count and time together keeps the 10-minute reset working across popup
            // openings.
            _userInfoStorage.RepeatPinCodeCount = repeatCount;
            _userInfoStorage.LastEnterPinCode = DateTime.Now;
            // Clears the entry after a miss so the next attempt starts empty.
            EnteredPinCode = null;
        }
    }
}
