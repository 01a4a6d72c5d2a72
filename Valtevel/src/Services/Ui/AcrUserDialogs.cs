/*
 * Implements IDialogs on top of the Acr.UserDialogs singleton, which is read on each call.
 * App-resource text supplies the default loading caption and the connection-failure alert.
 */
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Valtevel.Abstractions.Ui;
using Valtevel.Resources;

namespace Valtevel.Services.Ui
{
    public class AcrUserDialogs : IDialogs
    {
        IUserDialogs _userDialogs => UserDialogs.Instance;

        public void ShowLoading(string text = null)
        {
			_userDialogs.ShowLoading(text ?? AppResources.Loading);
		}

        public void HideLoading()
        {
            _userDialogs.HideLoading();
        }

        public void ShowAlert(string message, string title = null, string okText = null)
        {
            _userDialogs.Alert(message, title, okText);
        }
		
		public void ShowSuccess(string message, int timeoutMillis = 2000)
		{
			_userDialogs.ShowSuccess(message, timeoutMillis);
		}

		public Task ShowAlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            return _userDialogs.AlertAsync(message, title, okText, cancelToken);
        }

        /// <summary>
        /// Asks for a provider name and returns the prompt's Value as is; the result's confirmation
        /// flag is not read.
        /// </summary>
        public async Task<string> ShowEnterProviderPrompt()
        {
            var prompt = await _userDialogs.PromptAsync(new PromptConfig
            {
                Placeholder = "Название провайдера",
                Message = "Введите название вашего провайдера"
            });
            return prompt.Value;
        }

        /// <summary>
        /// Fire-and-forget form for callers that cannot await; the awaitable version follows.
        /// </summary>
        public async void ConnectionFailureAlert()
        {
            await ConnectionFailureAlertAsync();
        }

        public Task ConnectionFailureAlertAsync()
        {
            // The message is TryLater and the title is ConnectionFailure, both taken from
            // AppResources.
            return _userDialogs.AlertAsync(AppResources.TryLater, AppResources.ConnectionFailure);
        }
    }
}
