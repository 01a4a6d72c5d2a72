/*
 * Declares the app's dialogs: a loading indicator shown and then hidden, alerts in fire-and-forget
 * and awaitable forms, a timed success note, a text prompt and connection-failure alerts.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Valtevel.Abstractions.Ui
{
    public interface IDialogs
    {
        void ShowLoading(string text = null);

        void HideLoading();

        void ShowAlert(string message, string title = null, string okText = null);

        void ShowSuccess(string message, int timeoutMillis = 2000);

        Task ShowAlertAsync(string message, string title = null, string okText = null,
            CancellationToken? cancelToken = null);

        Task<string> ShowEnterProviderPrompt();

        void ConnectionFailureAlert();

        Task ConnectionFailureAlertAsync();
    }
}
