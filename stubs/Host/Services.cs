// Stand-ins for the phone's device services the app resolves through DependencyService: device id, e-mail (an outbox
// folder) and the status bar.
using System;
using System.IO;
using Valtevel.Abstractions.Contracts;

namespace Host
{
    /// <summary>A stable id, made once and kept beside the properties file.</summary>
    public sealed class HostDeviceInfo : IDeviceInfo
    {
        public string Udid
        {
            get
            {
                var path = Path.Combine(Phone.Current.Options.DataDir, "device-id");
                if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }
    }

    /// <summary>Mail written as a file into the outbox folder; with no outbox set, mail is not configured.</summary>
    public sealed class OutboxEmailService : IEmailService
    {
        public bool SendEmail(string emailTo, string emailSubject, string emailText = "")
        {
            var outbox = Phone.Current.Options.Outbox;
            if (string.IsNullOrEmpty(outbox)) return false;
            Directory.CreateDirectory(outbox);
            var path = Path.Combine(outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".eml");
            File.WriteAllText(path, "To: " + emailTo + "\nSubject: " + emailSubject + "\n\n" + emailText + "\n");
            return true;
        }
    }

    /// <summary>The status bar: its state is printed in the screen's header.</summary>
    public sealed class StatusBarVisibilityHelper : IStatusBarVisibilityHelper
    {
        public void ShowStatusBar() => Phone.Current.StatusBarHidden = false;

        public void HideStatusBar() => Phone.Current.StatusBarHidden = true;
    }
}
