using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Host;
using Xunit;

namespace Valtevel.Tests
{
    /// <summary>Reading the channel guide and the player off the printed screen.</summary>
    internal static class Tv
    {
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        /// <summary>Channel 105 (Кинохит): hourly programmes, these titles in turn counted from the unix epoch.</summary>
        public static readonly string[] KinohitTitles = { "Служебный роман", "Москва слезам не верит", "Ирония судьбы", "Кавказская пленница" };

        public sealed record Row(string Time, string Title, bool Live, bool Archive, int Progress);

        /// <summary>Programme rows ("- HH:mm | title | LIVE | progress N%") in screen order.</summary>
        public static List<Row> Rows(Phone phone) => phone.Screen.Split('\n')
            .Select(l => Regex.Match(l, @"- (\d\d:\d\d) \| (.+?)( \| LIVE)?( \| ARCHIVE)? \| progress (\d+)%"))
            .Where(m => m.Success)
            .Select(m => new Row(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Success, m.Groups[4].Success, int.Parse(m.Groups[5].Value)))
            .ToList();

        /// <summary>The player's source and play state.</summary>
        public static (string Url, bool Playing) Video(Phone phone)
        {
            var m = Regex.Match(phone.Screen, @"video: (\S+) \((playing|paused)");
            Assert.True(m.Success, "no video on\n" + phone.Screen);
            return (m.Groups[1].Value, m.Groups[2].Value == "playing");
        }

        /// <summary>The archive position (unix seconds) of a timeshift source.</summary>
        public static long Position(string url)
        {
            var m = Regex.Match(url, @"/timeshift_abs-(\d+)\.m3u8\?token=\w+$");
            Assert.True(m.Success, "not a timeshift source: " + url);
            return long.Parse(m.Groups[1].Value);
        }

        /// <summary>The player's progress bar (the line outside list rows).</summary>
        public static int Progress(Phone phone) =>
            int.Parse(Regex.Match(phone.Screen, @"^\| progress (\d+)%", RegexOptions.Multiline).Groups[1].Value);

        /// <summary>Unix seconds of a shown HH:mm, the day chosen nearest to now.</summary>
        public static long Unix(string time)
        {
            var today = DateTime.Today + TimeSpan.Parse(time);
            var at = new[] { today.AddDays(-1), today, today.AddDays(1) }.OrderBy(d => Math.Abs((d - DateTime.Now).Ticks)).First();
            return new DateTimeOffset(at).ToUnixTimeSeconds();
        }

        public static long Now => DateTimeOffset.Now.ToUnixTimeSeconds();

        /// <summary>Percent of an hourly slot elapsed at the unix time.</summary>
        public static double HourPercent(long unix) => unix % 3600 / 36.0;

        /// <summary>From the signed-in main tabs: opens the category and expands the channel's guide.</summary>
        public static Phone Guide(this Phone phone, string category, string channel)
        {
            // The rows are read against the clock: keep the test off the top of the hour, where they change.
            var toHour = 3600 - Now % 3600;
            if (toHour < 90) Thread.Sleep(TimeSpan.FromSeconds(toHour + 2));
            Shows(phone, "Спорт");
            phone.Do("tap " + category);
            Shows(phone, channel);
            phone.Do("tap " + channel);
            Shows(phone, "LIVE");
            return phone;
        }

        public static void Shows(Phone phone, string text) =>
            Assert.True(phone.WaitFor(text, Wait), "'" + text + "' not on\n" + phone.Screen);
    }

    /// <summary>One short test a job: the channel guide, the player, the playlog and the PIN popup.</summary>
    public class PlayerJobTests : AppTest
    {
        public PlayerJobTests(ServerFixture fixture) : base(fixture) { }

        private Phone Guide(string category, string channel) => SignIn().Guide(category, channel);

        [Fact]
        public void Job5_GuideShowsFiveAroundNowCollapsesAndOpensLiveOrArchive()
        {
            var phone = Guide("Кино", "Кинохит");
            var rows = Tv.Rows(phone);
            Assert.Equal(new[] { false, false, true, false, false }, rows.Select(r => r.Live));
            Assert.Equal(new[] { true, true, false, false, false }, rows.Select(r => r.Archive));
            Assert.InRange(rows[2].Progress, Tv.HourPercent(Tv.Now) - 2, Tv.HourPercent(Tv.Now) + 2);

            phone.Do("tap Кинохит");
            Assert.Empty(Tv.Rows(phone));

            phone.Do("tap Кинохит");
            Tv.Shows(phone, "LIVE");
            phone.Do("tap " + rows[3].Time);
            Tv.Shows(phone, "video:");
            Assert.StartsWith("http://live.tv.example/105/index.m3u8?token=", Tv.Video(phone).Url);

            phone.Do("back");
            Tv.Shows(phone, rows[1].Time);
            phone.Do("tap " + rows[1].Time);
            Tv.Shows(phone, "video:");
            Assert.Equal(Tv.Unix(rows[1].Time) + 5, Tv.Position(Tv.Video(phone).Url));
            Assert.StartsWith("http://archive.tv.example/105/", Tv.Video(phone).Url);
        }

        [Fact]
        public void Job8_PlayerPlaysArchiveSwitchesToLivePausesAndGoesFullScreen()
        {
            var phone = Guide("Кино", "Кинохит");
            var rows = Tv.Rows(phone);
            phone.Do("tap " + rows[1].Time);
            Tv.Shows(phone, "ARCHIVE");
            Tv.Shows(phone, "== < Кинохит ==");
            var archive = Tv.Video(phone).Url;
            Assert.StartsWith("http://archive.tv.example/105/timeshift_abs-", archive);

            // The programme list; the current programme's time last appears days ahead: a programme not yet over goes live.
            phone.Do("tap EPG");
            // 7 days back to 3 days ahead, both ends sent alike: ten days of hourly programmes.
            Assert.InRange(Tv.Rows(phone).Count, 240, 241);
            phone.Do("tap " + rows[2].Time);
            Tv.Shows(phone, "index.m3u8");
            var live = Tv.Video(phone);
            Assert.Equal("http://live.tv.example/105/index.m3u8?token=" + archive.Split("token=")[1], live.Url);
            Assert.True(live.Playing);
            phone.Do("tap INFO");
            Tv.Shows(phone, "Кинохит: " + rows[2].Title);
            Assert.InRange(Tv.Progress(phone), Tv.HourPercent(Tv.Now) - 2, Tv.HourPercent(Tv.Now) + 2);

            phone.Do("tap ||");
            Assert.False(Tv.Video(phone).Playing);
            phone.Do("tap >");
            Assert.True(Tv.Video(phone).Playing);

            phone.Do("tap [ ]");
            Assert.Equal("landscape (requested Landscape), status bar hidden", phone.Status());
        }

        [Fact]
        public void Job9_LeavingThePlayerReportsThePlaylog()
        {
            int period = Config.DefaultPlaylogReportPeriodMin, min = Config.DefaultPlaylogMinDurationSec;
            Config.DefaultPlaylogReportPeriodMin = 0;
            Config.DefaultPlaylogMinDurationSec = 0;
            try
            {
                long start = Tv.Now;
                var phone = Guide("Кино", "Кинохит");
                phone.Do("tap " + Tv.Rows(phone)[2].Time);
                Tv.Shows(phone, "video:");
                Thread.Sleep(1100);
                phone.Do("back");
                var end = DateTime.UtcNow + Tv.Wait;
                while (DateTime.UtcNow < end && !Fixture.Server.Playlogs.Any(p => p.Username == "ivan" && p.MediaId == 105 && p.StartTime >= start))
                    Thread.Sleep(50);
                var log = Fixture.Server.Playlogs.Last(p => p.Username == "ivan" && p.MediaId == 105 && p.StartTime >= start);
                Assert.InRange(log.EndTime, log.StartTime + 1, Tv.Now);
            }
            finally
            {
                Config.DefaultPlaylogReportPeriodMin = period;
                Config.DefaultPlaylogMinDurationSec = min;
            }
        }

        [Fact]
        public void Job10_AdultChannelAsksThePinAndTheRightOnePlays()
        {
            var phone = Guide("Кино", "Ночной клуб");
            phone.Do("tap " + Tv.Rows(phone)[2].Time);
            Tv.Shows(phone, "Введите PIN-код");
            Assert.DoesNotContain("video:", phone.Screen);
            phone.Do("type PIN=1234");
            phone.Do("tap Отправить");
            Tv.Shows(phone, "video:");
            Assert.StartsWith("http://live.tv.example/112/index.m3u8", Tv.Video(phone).Url);
            Assert.DoesNotContain("Введите PIN-код", phone.Screen);
        }
    }
}
