/*
 * Drives the signed-in app through the adult channel's PIN popup, the guide's trimming and the
 * player's rewind and forward seeking, reading every result off the printed screen through Tv's
 * helpers. Each screen test signs in, opens a guide with Tv.Guide and taps a row from Tv.Rows,
 * where index 2 is the current programme and 1 and 0 the ones before it. The PIN tests rely on a
 * count of wrong entries the app keeps between tries, so their steps run in a fixed order. Each
 * alert is dismissed with ok before the next entry is typed.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Host;
using Valtevel.Extensions.List;
using Xunit;

namespace Valtevel.Tests
{
    /// <summary>The rules under jobs 5, 8 and 10: the guide's trimming, rewinding and progress, the PIN counts and lockout.</summary>
    public class PlayerRuleTests : AppTest
    {
        /// <summary>
        /// Alert lines carry the "!!" prefix, so the lockout check can prove that no alert is open
        /// by looking for "!!" alone.
        /// </summary>
        private const string Incorrect = "!! PIN-код введён неверно";
        private const string Support = "!! Если вы забыли PIN-код, обратитесь в службу поддержки";
        private const string Locked = "Превышен лимит попыток ввода PIN-кода";

        public PlayerRuleTests(ServerFixture fixture) : base(fixture) { }

        /// <summary>
        /// Fills the PIN field and submits it; the caller checks how the app answers.
        /// </summary>
        private static void Enter(Phone phone, string pin)
        {
            phone.Do("type PIN=" + pin);
            phone.Do("tap Отправить");
        }

        /// <summary>
        /// Waits up to Tv.Wait for the alert, failing with the screen text if it never comes, then
        /// dismisses it with ok.
        /// </summary>
        private static void Alerts(Phone phone, string alert)
        {
            Tv.Shows(phone, alert);
            phone.Do("ok");
        }

        [Fact]
        public void Pin_ThirdWrongSaysContactSupportTenthLocksForAnHour()
        {
            var phone = SignIn().Guide("Кино", "Ночной клуб");
            string programme = Tv.Rows(phone)[2].Time;
            phone.Do("tap " + programme);
            // Nine wrong PINs in a row: the third is answered with the support message instead of
            // the plain refusal, and the rest with the refusal.
            for (int i = 1; i <= 9; i++)
            {
                Enter(phone, "1111");
                // Read at once after submitting; Alerts then waits for the same text and dismisses
                // it.
                Assert.Contains(i == 3 ? Support : Incorrect, phone.Screen);
                Alerts(phone, i == 3 ? Support : Incorrect);
            }

            // The tenth wrong PIN locks instead of refusing.
            Enter(phone, "1111");
            Tv.Shows(phone, Locked);
            Assert.DoesNotContain("!!", phone.Screen);
            Assert.DoesNotContain("<PIN-код", phone.Screen);
            // The countdown starts just under an hour: 01:00 at once, or 00:59 if a second has
            // ticked. The optional \r allows CRLF screen text.
            Assert.Matches(new Regex(@"^\| +(00:59|01:00)\r?$", RegexOptions.Multiline), phone.Screen);

            // Closing the lock message returns to the guide without starting playback.
            phone.Do("tap Закрыть");
            Assert.DoesNotContain(Locked, phone.Screen);
            Assert.DoesNotContain("video:", phone.Screen);

            // Still locked when asked again: no PIN entry at all.
            phone.Do("tap " + programme);
            Tv.Shows(phone, Locked);
            Assert.DoesNotContain("<PIN-код", phone.Screen);
        }

        [Fact]
        public void Pin_NoProfilePinMeans0000RightPinResetsTheCountCloseAndBackCancel()
        {
            var phone = SignIn("maria", "maria456").Guide("Кино", "Ночной клуб");
            string programme = Tv.Rows(phone)[2].Time;
            phone.Do("tap " + programme);
            // Two wrong tries come first, so the right PIN arrives with the count at two; it must
            // still play and reset the count.
            Enter(phone, "1111");
            Alerts(phone, Incorrect);
            Enter(phone, "1111");
            Alerts(phone, Incorrect);
            Enter(phone, "0000");
            Tv.Shows(phone, "video:");
            Assert.StartsWith("http://live.tv.example/112/", Tv.Video(phone).Url);

            // The right PIN started the count again: the next wrong one is the first, not the third.
            phone.Do("back");
            Tv.Shows(phone, programme);
            phone.Do("tap " + programme);
            Enter(phone, "1111");
            Alerts(phone, Incorrect);

            // Closing the popup removes it, and so does back, tried next; neither starts the
            // player.
            phone.Do("tap Закрыть");
            Assert.DoesNotContain("Введите PIN-код", phone.Screen);
            phone.Do("tap " + programme);
            Tv.Shows(phone, "Введите PIN-код");
            phone.Do("back");
            Assert.DoesNotContain("Введите PIN-код", phone.Screen);
            Assert.DoesNotContain("video:", phone.Screen);
            phone.Quit();

            // petr has no 18+ profile at all: 0000 too.
            System.IO.Directory.Delete(DataDir, true);
            phone = SignIn("petr", "petr789").Guide("Кино", "Ночной клуб");
            phone.Do("tap " + programme);
            Enter(phone, "0000");
            Tv.Shows(phone, "video:");
            // The app reported no error during the run.
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void Guide_TrimKeepsTwoEitherSideOfTheCurrentClippedAtTheEnds()
        {
            // With two kept on either side, index 4 of 0..7 gives 2..6. At index 0 nothing lies
            // before it, leaving 0..2, and at 7 nothing lies after it, leaving 5..7.
            var programmes = Enumerable.Range(0, 8).ToList();
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, programmes.GetOffset(4, 2, 2));
            Assert.Equal(new[] { 0, 1, 2 }, programmes.GetOffset(0, 2, 2));
            Assert.Equal(new[] { 5, 6, 7 }, programmes.GetOffset(7, 2, 2));
        }

        [Fact]
        public void Player_HoldingBackStepsFiveMinutesAndForwardReachingNowReturnsToLive()
        {
            var phone = SignIn().Guide("Кино", "Кинохит");
            phone.Do("tap " + Tv.Rows(phone)[2].Time);
            Tv.Shows(phone, "index.m3u8");
            // The live URL, kept for comparison after each seek.
            string live = Tv.Video(phone).Url;

            // Seeking forward while already live leaves the source unchanged.
            phone.Do("tap >>");
            Assert.Equal(live, Tv.Video(phone).Url);

            // Holding pauses the player; the release resumes it at the rewound archive position.
            phone.Do("hold <<");
            Assert.False(Tv.Video(phone).Playing);
            phone.Do("release");
            var rewound = Tv.Video(phone);
            Assert.True(rewound.Playing);
            long behind = Tv.Now - Tv.Position(rewound.Url);
            // Rounds the lag to whole five-minute steps: 603 s behind gives (603 + 150) / 300 = 2
            // steps, with 3 s left over.
            long steps = (behind + 150) / 300;
            Assert.True(steps >= 1, "not rewound: " + rewound.Url);
            // Whole steps back from the player's clock, which it reads every 5 s.
            Assert.InRange(behind - steps * 300, -1, 8);
            Tv.Shows(phone, "ARCHIVE");

            phone.Do("hold >>");
            // The hold lasts longer the more steps were rewound, e.g. 2 * 500 + 700 = 1700 ms for
            // two steps; the test then expects the player back on live.
            Thread.Sleep((int)steps * 500 + 700);
            phone.Do("release");
            Assert.Equal(live, Tv.Video(phone).Url);
            Tv.Shows(phone, "LIVE");
        }

        [Fact]
        public void Player_SelectedProgrammeAndProgressFollowThePosition()
        {
            var phone = SignIn().Guide("Кино", "Кинохит");
            var rows = Tv.Rows(phone);
            phone.Do("tap " + rows[1].Time);
            Tv.Shows(phone, "Кинохит: " + rows[1].Title);

            phone.Do("hold <<");
            phone.Do("release");
            // One step back from the start of rows[1] lands inside rows[0]'s hour, and the
            // selected title and the progress must follow the position there.
            long at = Tv.Position(Tv.Video(phone).Url);
            Assert.InRange(at, Tv.Unix(rows[0].Time), Tv.Unix(rows[1].Time) - 1);
            Tv.Shows(phone, "Кинохит: " + rows[0].Title);
            // Progress is the share of the hour reached at the position: 3305 s into the hour
            // gives 3305 / 36 ≈ 91.8%.
            Assert.InRange(Tv.Progress(phone), Tv.HourPercent(at) - 1, Tv.HourPercent(at) + 1);
        }
    }
}
