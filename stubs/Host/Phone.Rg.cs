// Stand-in for Rg.Forms' Android half (004): gestures views get touches as RgGesturesViewRenderer sends them; the
// tab bar, the orientation page's request, the orientation sensor and the platform halves of AppUtil/LocationUtil.
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Forms.Data.RgTabbedPage;
using Rg.Forms.Enumerables.Device;
using Rg.Forms.Enumerables.Gestures;
using Rg.Forms.Events.Device;
using Rg.Forms.Events.Gestures;
using Rg.Forms.Interfaces.Contracts.Services.Device;
using Rg.Forms.Utils.App;
using Rg.Forms.Utils.Location;
using Rg.Forms.Views.Controls.Gestures;
using Rg.Forms.Views.Pages.OrientationPage;
using Rg.Forms.Views.Pages.RgTabbedPage;
using Xamarin.Forms;

namespace Host
{
    public sealed partial class Phone
    {
        private List<(RgGesturesView View, MotionEventArgs Args)> _held;

        /// <summary>
        /// The device is only ever reported as LandscapeLeft or Portrait here. A real orientation
        /// sensor can also report LandscapeRight, PortraitUpsideDown, FaceUp and FaceDown, which
        /// this stub never raises, so IsFace stays false.
        /// </summary>
        private void Rotated() =>
            HostDeviceOrientationService.Raise(DeviceLandscape ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait);

        private static RgOrientationPage OrientationPage() =>
            Host.Screen.ShownPages(Host.Screen.Root()).OfType<RgOrientationPage>().FirstOrDefault();

        /// <summary>A request for landscape only (or portrait only) turns the screen whatever the device does.</summary>
        private static bool? RequestedLandscape()
        {
            var page = OrientationPage();
            if (page == null) return null;
            var request = page.RequestOrientation;
            bool land = (request & RequestScreenOrientation.UserLandscape) != 0;
            bool port = (request & RequestScreenOrientation.UserPortrait) != 0;
            return land != port ? land : (bool?)null;
        }

        /// <summary>
        /// Android dispatches a touch from the outermost view down: each delegating gestures view on the way gets it,
        /// and one that CancelsTouchesInView keeps it from those inside; the gestures view consumes it, so nothing
        /// above the innermost one gets a click.
        /// </summary>
        private bool Touch(Node node, bool hold)
        {
            var chain = new List<RgGesturesView>();
            for (Element e = node.Element; e != null && !(e is Page); e = e.Parent)
                if (e is RgGesturesView view && view.IsEnabled) chain.Insert(0, view);
            if (chain.Count == 0) return false;
            var targets = new List<RgGesturesView>();
            bool cancelled = false;
            foreach (var view in chain)
            {
                if (view.IsDelegation || view == chain.Last()) targets.Add(view);
                if (view.CancelsTouchesInView) { cancelled = true; break; }
            }
            var element = node.Element as VisualElement;
            var center = Center(element ?? targets.Last());
            var sent = new List<(RgGesturesView, MotionEventArgs)>();
            foreach (var view in targets)
            {
                var origin = Offset(view);
                var args = new MotionEventArgs
                {
                    Action = MotionActions.Down,
                    Position = new Point(center.X - origin.X, center.Y - origin.Y),
                    ScreenPosition = center,
                };
                if (view.CalculateTargetElement) args.TargetElement = element;
                if (view.CalculateOriginElement || view.NotifyChildrenViews) args.OriginElement = element;
                view.SendTouch(args);
                sent.Add((view, args));
            }
            if (hold)
            {
                _held = sent;
                return true;
            }
            Up(sent);
            if (!cancelled) Press(node, chain.Last());
            return true;
        }

        private string Release()
        {
            if (_held == null) return "nothing is held";
            Up(_held);
            _held = null;
            return null;
        }

        /// <summary>Moves the held finger by the offset in four steps; the release then lifts it there.</summary>
        private void MoveHeld(Point by)
        {
            for (int step = 1; step <= 4; step++)
                for (int i = 0; i < _held.Count; i++)
                {
                    var (view, down) = _held[i];
                    var move = down.Clone();
                    move.Action = MotionActions.Move;
                    move.Position = new Point(move.Position.X + by.X / 4, move.Position.Y + by.Y / 4);
                    move.ScreenPosition = new Point(move.ScreenPosition.X + by.X / 4, move.ScreenPosition.Y + by.Y / 4);
                    view.SendTouch(move);
                    _held[i] = (view, move);
                }
        }

        private static void Up(List<(RgGesturesView View, MotionEventArgs Args)> sent)
        {
            foreach (var (view, down) in sent)
            {
                var up = down.Clone();
                up.Action = MotionActions.Up;
                view.SendTouch(up);
            }
        }

        private static Point Offset(VisualElement element)
        {
            double x = 0, y = 0;
            for (Element e = element; e is VisualElement v; e = e.Parent)
            {
                x += v.Bounds.X;
                y += v.Bounds.Y;
            }
            return new Point(x, y);
        }

        /// <summary>The middle of the element on the screen (never 0,0, which RgGesturesView reads as no touch).</summary>
        private static Point Center(VisualElement element)
        {
            var offset = Offset(element);
            return new Point(offset.X + element.Width / 2 + 1, offset.Y + element.Height / 2 + 1);
        }

    }

    internal static partial class Screen
    {
        /// <summary>The tab bar of Rg.Forms' RgTabbedPage: one line, the selected tab in brackets.</summary>
        private static bool TabBar(List<Node> nodes, Page page, int depth)
        {
            if (!(page is RgTabContainerPage container)) return false;
            var tabbed = container.Parent?.Parent as RgTabbedPage;
            if (tabbed != null && !tabbed.IsTabBarVisible) return true;
            var tabs = new List<string>();
            var inner = new List<Node>();
            foreach (var tab in ((IElementController)container.Content).LogicalChildren.OfType<View>())
            {
                var items = new List<Node>();
                View(items, tab, depth);
                string title = string.Join(" ", items.Where(n => n.Element is Label).Select(n => n.Text));
                tabs.Add((tab.BindingContext as RgTabbedPageConfig)?.IsSelected == true ? "[" + title + "]" : title);
                inner.AddRange(items.Select(n => { n.Line = null; return n; }));
            }
            nodes.Add(new Node { Element = container, Depth = depth, Line = "tabs: " + string.Join(" | ", tabs) });
            nodes.AddRange(inner);
            return true;
        }
    }

    /// <summary>The orientation sensor: each listening instance hears the host's 'rotate'.</summary>
    public sealed class HostDeviceOrientationService : IDeviceOrientationService
    {
        private static readonly List<HostDeviceOrientationService> Listening = new List<HostDeviceOrientationService>();

        public event EventHandler<DeviceOrientationChangedEventArgs> OrientationChanged;

        public bool IsListening => Listening.Contains(this);
        public bool IsUpdatedIfUnknown { get; set; }
        public int UpdatingDelay { get; set; }
        public DeviceOrientation LastOrientation { get; private set; } = Phone.Current?.DeviceLandscape == true ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
        public bool IsLandscape => LastOrientation == DeviceOrientation.LandscapeLeft || LastOrientation == DeviceOrientation.LandscapeRight;
        public bool IsPortrait => LastOrientation == DeviceOrientation.Portrait || LastOrientation == DeviceOrientation.PortraitUpsideDown;
        public bool IsFace => LastOrientation == DeviceOrientation.FaceUp || LastOrientation == DeviceOrientation.FaceDown;

        public void StartListening()
        {
            if (!IsListening) Listening.Add(this);
        }

        public void StopListening() => Listening.Remove(this);

        public void Dispose() => StopListening();

        internal static void Raise(DeviceOrientation orientation)
        {
            foreach (var service in Listening.ToArray())
            {
                service.LastOrientation = orientation;
                service.OrientationChanged?.Invoke(service, new DeviceOrientationChangedEventArgs(orientation));
            }
        }
    }

    internal sealed class HostAppUtil : IAppUtil
    {
        public void CloseApp() => Phone.Current.Quit();
    }

    internal sealed class HostLocationUtil : ILocationUtil
    {
        public bool IsGpsEnabled() => Phone.Current.Options.Gps;
    }
}
