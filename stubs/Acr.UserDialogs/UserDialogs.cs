// Stand-in for the Acr.UserDialogs package (not served here): the dialogs interface the app calls.
// Dialogs are the platform's: the platform (here the host) implements IUserDialogs and sets
// UserDialogs.Instance before the app starts.
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);

        void HideLoading();

        void Alert(string message, string title = null, string okText = null);

        void ShowSuccess(string message, int timeoutMillis = 2000);

        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        /// <summary>
        /// The platform's implementation.
        /// </summary>
        public static IUserDialogs Instance { get; set; }
    }

    public class PromptConfig
    {
        public string Message { get; set; }

        public string Placeholder { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string value)
        {
            Ok = ok;
            Value = value;
        }

        /// <summary>
        /// False when the prompt was cancelled.
        /// </summary>
        public bool Ok { get; }

        public string Value { get; }
    }
}
