/*
 * Builds small Xamarin.Forms apps in place of the real one and runs them in the host Phone,
 * checking Rg.Forms controls by what the printed screen shows. Start hands an app factory to
 * Phone.Start together with the test's data dir and server, and Page and Button assemble the
 * views. The gesture tests wrap a label in an RgGesturesView that appends each raised event to a
 * list. Take drains that list after each action, so every assertion sees the events of one touch
 * in the order they were raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Host;
using Rg.Forms.Enumerables.Gestures;
using Rg.Forms.Events.Gestures;
using Rg.Forms.Utils.App;
using Rg.Forms.Utils.Location;
using Rg.Forms.Views.Controls.Gestures;
using Rg.Forms.Views.Controls.Helpers;
using Xamarin.Forms;
using Xunit;

namespace Valtevel.Tests
{
    /// <summary>Job 14 (Rg.Forms' surface the app does not place) and RgGesturesView's rules, on the host's platform.</summary>
    public class RgFormsTests : AppTest
    {
        public RgFormsTests(ServerFixture fixture) : base(fixture) { }

        private Phone Start(Func<Application> app) =>
            Phone.Start(new PhoneOptions { App = app, DataDir = DataDir, Server = Fixture.Url });

        /// <summary>
        /// Puts the views in a StackLayout, in the given order, as the page's content.
        /// </summary>
        private static ContentPage Page(params View[] views)
        {
            var stack = new StackLayout();
            foreach (var view in views) stack.Children.Add(view);
            return new ContentPage { Content = stack };
        }

        /// <summary>
        /// The handler ignores its sender and args and only runs the action.
        /// </summary>
        private static Button Button(string text, Action clicked)
        {
            var button = new Button { Text = text };
            button.Clicked += (s, e) => clicked();
            return button;
        }

        [Fact]
        public void Job14_HiderPreventRenderAndThePlatformHalvesOfAppUtilAndLocationUtil()
        {
            // The hider starts shown, and each tap of its button flips IsShow.
            var hider = new RgHider { Content = new Label { Text = "secret text" } };
            // Its content stays off the screen until the Render button sets IsRendered.
            var late = new RgPreventRender { Content = new Label { Text = "late content" } };
            var gps = new Label { Text = "GPS: not asked" };
            var phone = Start(() => new Application
            {
                MainPage = Page(hider, Button("Hide/Show", () => hider.IsShow = !hider.IsShow), late,
                    Button("Render", () => late.IsRendered = true),
                    gps, Button("GPS?", () => gps.Text = "GPS: " + LocationUtil.IsGpsEnabled()),
                    Button("Close app", AppUtil.CloseApp)),
            });

            Assert.Contains("secret text", phone.Screen);
            phone.Do("tap Hide/Show");
            Assert.DoesNotContain("secret text", phone.Screen);
            phone.Do("tap Hide/Show");
            Assert.Contains("secret text", phone.Screen);

            Assert.DoesNotContain("late content", phone.Screen);
            phone.Do("tap Render");
            Assert.Contains("late content", phone.Screen);

            // The label is rewritten on each tap, so it follows phone.Options.Gps as it is
            // changed.
            phone.Do("tap GPS?");
            Assert.Contains("GPS: False", phone.Screen);
            phone.Options.Gps = true;
            phone.Do("tap GPS?");
            Assert.Contains("GPS: True", phone.Screen);

            // Closing must end the app with no errors reported.
            phone.Do("tap Close app");
            Assert.True(phone.Quitted);
            Assert.Empty(phone.Errors);
        }

        /// <summary>A gestures view around "pad" that logs what it raises.</summary>
        private (Phone Phone, List<string> Log) Pad()
        {
            var log = new List<string>();
            var pad = new RgGesturesView { Content = new Label { Text = "pad" }, HeightRequest = 200 };
            pad.Tapped += (s, e) => log.Add("Tapped " + e.Action);
            pad.Clicked += (s, e) => log.Add("Clicked");
            pad.LongTapped += (s, e) => log.Add("LongTapped");
            // Only Up is logged from Touched, with the direction it started in, to show how the
            // touch ended.
            pad.Touched += (s, e) => { if (e.Action == MotionActions.Up) log.Add("Up " + e.StartDirection); };
            return (Start(() => new Application { MainPage = Page(pad) }), log);
        }

        /// <summary>
        /// Copies and clears the log inside phone.Invoke, so each check sees only the events raised
        /// since the previous Take.
        /// </summary>
        private static List<string> Take(Phone phone, List<string> log) => phone.Invoke(() =>
        {
            var taken = log.ToList();
            log.Clear();
            return taken;
        });

        [Fact]
        public void Gestures_QuickTouchClicksLongHoldLongTapsInstead()
        {
            var (phone, log) = Pad();
            phone.Do("tap pad");
            // A quick tap logs Down, then Up with no direction, then the Up tap and a click.
            Assert.Equal(new[] { "Tapped Down", "Up None", "Tapped Up", "Clicked" }, Take(phone, log));

            // Held for a second and left idle before the release, so the long tap fires while the
            // finger is still down and no click follows.
            phone.Do("hold pad");
            Thread.Sleep(1000);
            phone.WaitIdle();
            phone.Do("release");
            Assert.Equal(new[] { "Tapped Down", "LongTapped", "Up None", "Tapped Up" }, Take(phone, log));

            // The next touch is a click again.
            phone.Do("tap pad");
            Assert.Contains("Clicked", Take(phone, log));
        }

        [Fact]
        public void Gestures_MovingPastTheMinimumDistanceCancelsTheTapAndFixesTheStartDirection()
        {
            var (phone, log) = Pad();
            // A 15 px move still counts as a tap. Reply being null means the host accepted the
            // command.
            phone.Do("drag pad 15,0");
            Assert.True(phone.Reply == null, "host: " + phone.Reply);
            Assert.Equal(new[] { "Tapped Down", "Up None", "Tapped Up", "Clicked" }, Take(phone, log));

            // The larger part of each move sets the direction: 40,5 gives Right and -5,40 gives
            // Bottom, because y grows downward. The tap is cancelled before Up.
            foreach (var (move, direction) in new[] { ("40,5", "Right"), ("-5,40", "Bottom"), ("-40,-5", "Left"), ("5,-40", "Top") })
            {
                phone.Do("drag pad " + move);
                Assert.Equal(new[] { "Tapped Down", "Tapped Cancel", "Up " + direction }, Take(phone, log));
            }
        }
    }
}
