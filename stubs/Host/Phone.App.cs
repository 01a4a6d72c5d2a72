// Stand-in for the product's Android project: the device services it registers, and the renderers of the views that
// draw themselves (the video player, Rg.Forms' button).
using System.Collections.Generic;
using Rg.Forms.Interfaces.Contracts.Services.Device;
using Rg.Forms.Utils.App;
using Rg.Forms.Utils.Location;
using Rg.Forms.Views.Controls.Buttons;
using Valtevel.Abstractions.Contracts;
using Valtevel.Views.Controls.Players.StreamVideoPlayer;
using Xamarin.Forms;

namespace Host
{
    public sealed partial class Phone
    {
        private static void RegisterServices()
        {
            DependencyService.Register<IDeviceInfo, HostDeviceInfo>();
            DependencyService.Register<IEmailService, OutboxEmailService>();
            DependencyService.Register<IDeviceOrientationService, HostDeviceOrientationService>();
            DependencyService.Register<IStatusBarVisibilityHelper, StatusBarVisibilityHelper>();
            DependencyService.Register<IAppUtil, HostAppUtil>();
            DependencyService.Register<ILocationUtil, HostLocationUtil>();
        }

        /// <summary>The video player's renderer: a source that is playing has loaded.</summary>
        private void PlayersLoaded()
        {
            foreach (var node in Host.Screen.Walk())
                if (node.Element is StreamVideoPlayer player && player.IsLoading && player.IsPlaying && !string.IsNullOrEmpty(player.Source))
                    player.SetLoading(false);
        }
    }

    internal static partial class Screen
    {
        /// <summary>Views drawn by their own renderers (Rg.Forms' button, the app's video player); true when done.</summary>
        private static bool OwnView(List<Node> nodes, Node node)
        {
            switch (node.Element)
            {
                case RgButton button:
                    node.Text = button.Text;
                    node.Line = "[" + button.Text + "]" + (button.IsEnabled ? "" : " (disabled)");
                    nodes.Add(node);
                    return true;
                case StreamVideoPlayer player:
                    node.Text = "video";
                    node.Line = "video: " + (string.IsNullOrEmpty(player.Source) ? "(no source)" : player.Source)
                        + (player.IsPlaying ? " (playing" : " (paused") + (player.IsLoading ? ", loading)" : ")");
                    nodes.Add(node);
                    return true;
                default:
                    return false;
            }
        }
    }
}
