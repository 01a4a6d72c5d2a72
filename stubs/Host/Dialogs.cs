// Stand-in for the platform's dialogs behind Acr.UserDialogs: loading, alerts (dismissed by 'ok'), success toasts and
// prompts (answered by the next typed line), kept as state the screen prints.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace Host
{
    public sealed class HostUserDialogs : IUserDialogs
    {
        private sealed class Alert
        {
            public string Title, Message, OkText;
            public TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>();
        }

        private readonly List<Alert> _alerts = new List<Alert>();
        private readonly List<string> _toasts = new List<string>();
        private string _loading;
        private PromptConfig _prompt;
        private TaskCompletionSource<PromptResult> _promptResult;

        private static void OnMain(System.Action action)
        {
            if (Device.IsInvokeRequired) Device.BeginInvokeOnMainThread(action);
            else action();
        }

        public void ShowLoading(string title = null) => OnMain(() => _loading = title ?? "");

        public void HideLoading() => OnMain(() => _loading = null);

        void IUserDialogs.Alert(string message, string title, string okText) => Show(message, title, okText);

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var alert = Show(message, title, okText);
            cancelToken?.Register(() => OnMain(() => { _alerts.Remove(alert); alert.Done.TrySetCanceled(); }));
            return alert.Done.Task;
        }

        private Alert Show(string message, string title, string okText)
        {
            var alert = new Alert { Message = message, Title = title, OkText = okText ?? "OK" };
            OnMain(() => _alerts.Add(alert));
            return alert;
        }

        public void ShowSuccess(string message, int timeoutMillis = 2000)
        {
            OnMain(() => _toasts.Add(message));
            Device.StartTimer(System.TimeSpan.FromMilliseconds(timeoutMillis), () => { _toasts.Remove(message); return false; });
        }

        /// <summary>
        /// This stub ignores cancelToken, whereas Acr.UserDialogs closes the prompt and cancels its
        /// task when the token is cancelled.
        /// </summary>
        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<PromptResult>();
            OnMain(() => { _prompt = config; _promptResult = result; });
            return result.Task;
        }

        /// <summary>'ok': the top alert goes.</summary>
        internal bool Dismiss()
        {
            var alert = _alerts.LastOrDefault();
            if (alert == null) return false;
            _alerts.Remove(alert);
            alert.Done.TrySetResult(true);
            return true;
        }

        /// <summary>A typed line while a prompt shows is its answer.</summary>
        internal bool Answer(string line)
        {
            if (_prompt == null) return false;
            var result = _promptResult;
            _prompt = null;
            _promptResult = null;
            result.TrySetResult(new PromptResult(true, line));
            return true;
        }

        internal void Clear()
        {
            _alerts.Clear();
            _toasts.Clear();
            _loading = null;
            _prompt = null;
        }

        internal IEnumerable<string> Lines()
        {
            if (_loading != null) yield return "(loading" + (_loading.Length > 0 ? ": " + _loading : "") + ")";
            foreach (var toast in _toasts) yield return "** " + toast;
            foreach (var alert in _alerts)
                yield return "!! " + (string.IsNullOrEmpty(alert.Title) ? "" : alert.Title + ": ") + alert.Message + " [" + alert.OkText + "]";
            if (_prompt != null)
                yield return "?? " + _prompt.Message + " <" + _prompt.Placeholder + "> (the next line answers)";
        }
    }
}
