/*
 * Tests the app's networking and storage rules by pointing it at servers the test controls: the
 * shared fixture, fresh TvServer instances, a relay that strips reply fields, or a bare TCP
 * listener. SignInTo launches against a given URL and signs in. StoredSession reads the session id
 * from UserInfoStorage through the app's FreshIOC container, inside phone.Invoke. Several tests
 * sign in and Quit first, so the next Launch starts with a stored session and sends requests on
 * its own. Those that delete DataDir start the next account from empty storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using FreshMvvm;
using Host;
using Newtonsoft.Json.Linq;
using Valtevel.Services.RestRpc;
using Valtevel.Services.Storages;
using Xunit;
using static Valtevel.Tests.AppJobTests;

namespace Valtevel.Tests
{
    /// <summary>The rules the jobs rest on: RestRpcService's retry and re-login, server errors, the Settings PIN checks,
    /// ChannelsPageModel.SetItems, AppStorage and the state container.</summary>
    public class SessionAndSettingsTests : AppTest
    {
        public SessionAndSettingsTests(ServerFixture fixture) : base(fixture) { }

        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        /// <summary>
        /// A finished sign-in is judged by the Спорт category appearing within Wait; otherwise the
        /// test fails with the screen text.
        /// </summary>
        private Phone SignInTo(string url, string login = "ivan", string password = "ivan123")
        {
            var phone = Launch(url);
            phone.Do("type Логин=" + login);
            phone.Do("type Пароль=" + password);
            phone.Do("tap Войти");
            Assert.True(phone.WaitFor("Спорт", Wait), phone.Screen);
            return phone;
        }

        /// <summary>
        /// The copy of the session held in storage; the re-login test compares it with
        /// RestRpcService.SessionId.
        /// </summary>
        private static string StoredSession(Phone phone) =>
            phone.Invoke(() => FreshIOC.Container.Resolve<UserInfoStorage>().SessionId);

        [Fact]
        public void UnreachableServerIsTriedThreeMoreTimesThenConnectionFailureAlert()
        {
            // Stores a session first, so the launch below requests data at once instead of waiting
            // at the sign-in.
            SignInTo(Fixture.Url).Quit();
            // A server that takes each connection and drops it: every request fails as a connection failure.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int connections = 0;
            // Accepts and closes each connection and counts it. The loop ends on the exception the
            // accept raises once the listener is stopped in finally.
            _ = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var client = await listener.AcceptTcpClientAsync();
                        Interlocked.Increment(ref connections);
                        client.Close();
                    }
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException) { }
            });
            try
            {
                var phone = Launch("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/mobile");
                Assert.True(phone.WaitFor("!! Ошибка соединения: Попробуйте позже", Wait), phone.Screen);
                // Gives any late retry time to connect, so the count below is final.
                Thread.Sleep(500);
                // One first attempt plus the retries: with MaxRepeatCount at 3, that is four
                // connections.
                Assert.Equal(1 + RestRpcService.MaxRepeatCount, Volatile.Read(ref connections));
                // All the retries end in a single alert, not one per attempt.
                Assert.Single(Regex.Matches(phone.Screen, "Ошибка соединения"));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void UnknownSessionReLogsInOnceWithDeviceIdElseSignInShows()
        {
            // A second server on a free port, stopped in finally whatever the outcome.
            var other = new TvServer.Server { Log = null };
            var otherUrl = other.Start(0);
            try
            {
                SignInTo(Fixture.Url).Quit();

                // The other server knows neither the session nor the terminal: the session is dropped.
                var phone = Launch(otherUrl);
                Assert.True(phone.WaitFor("Войти", Wait), phone.Screen);
                Hides(phone, "tabs:");
                // The dropped session is cleared from storage as well, not only from the screen.
                Assert.Null(StoredSession(phone));

                phone.Do("type Логин=ivan");
                phone.Do("type Пароль=ivan123");
                phone.Do("tap Войти");
                Assert.True(phone.WaitFor("Спорт", Wait), phone.Screen);
                var otherSession = StoredSession(phone);
                phone.Quit();

                // The first server knows this device's terminal but not the other's session: one login, then the retry.
                phone = Launch();
                var end = DateTime.UtcNow + Wait;
                while (StoredSession(phone) == otherSession && DateTime.UtcNow < end) Thread.Sleep(50);
                var renewed = StoredSession(phone);
                Assert.False(string.IsNullOrEmpty(renewed));
                Assert.NotEqual(otherSession, renewed);
                phone.WaitIdle();
                Shows(phone, "Спорт");
                Hides(phone, "Ошибка");
                // The in-memory session used for requests matches the stored one after the retry.
                Assert.Equal(renewed, phone.Invoke(() => RestRpcService.SessionId));
            }
            finally
            {
                other.Stop();
            }
        }

        [Fact]
        public void ServerErrorMessageIsShown()
        {
            // A server whose data give ivan no profiles list, so get_profiles fails with code 0 and a message.
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            ((JObject)data["users"].First(u => (string)u["username"] == "ivan")).Remove("profiles");
            // Created first, because the altered server data is written inside it.
            Directory.CreateDirectory(DataDir);
            var dataPath = Path.Combine(DataDir, "server-data.json");
            File.WriteAllText(dataPath, data.ToString());
            var log = new StringWriter();
            // Synchronized, so writes from the server's threads and the test's reads of the log
            // don't overlap.
            var server = new TvServer.Server(dataPath) { Log = TextWriter.Synchronized(log) };
            var url = server.Start(0);
            try
            {
                var phone = SignInTo(url);
                phone.Do("tap Настройки");
                // The alert must show exactly the message the server logged, trimmed.
                var error = Regex.Match(log.ToString(), "get_profiles -> error 0: (.+)");
                Assert.True(error.Success, log.ToString());
                Assert.True(phone.WaitFor("!! Ошибка: " + error.Groups[1].Value.Trim(), Wait), phone.Screen);
                // The request reached the server and was answered: the page shows no data, not the sign-in.
                Shows(phone, "Нет данных");
                Hides(phone, "Войти");
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void SettingsRefusesWrongOldEmptyAndMismatchedPinsAndTakes0000WithoutPin()
        {
            var server = new TvServer.Server { Log = null };
            var url = server.Start(0);
            try
            {
                var phone = SignInTo(url);
                phone.Do("tap Настройки");
                Assert.True(phone.WaitFor("Сохранить", Wait), phone.Screen);
                // Fills all three fields and saves, then expects exactly one alert with the given
                // refusal and dismisses it, so the next try starts with no alert open.
                void Try(string old, string pin, string retry, string refusal)
                {
                    phone.Do("type Старый=" + old);
                    phone.Do("type Новый=" + pin);
                    phone.Do("type Повторите=" + retry);
                    phone.Do("tap Сохранить");
                    Shows(phone, "!! " + refusal);
                    Assert.Single(Regex.Matches(phone.Screen, "!! "));
                    phone.Do("ok");
                }
                // The cases in turn: a wrong old PIN, then an empty new PIN and repeat, then an
                // empty repeat alone, then repeats differing in one digit.
                Try("0000", "5678", "5678", "Старый PIN-код введён неверно");
                Try("1234", "", "", "PIN-код не может быть пустым");
                Try("1234", "5678", "", "PIN-код не может быть пустым");
                Try("1234", "5678", "5679", "PIN-коды не совпадают");
                // None of the refused saves changed the PIN on the server.
                Assert.Equal("1234", server.GetProfilePin(12));
                phone.Quit();

                // maria's 18+ profile has no PIN: 0000 stands for it.
                Directory.Delete(DataDir, true);
                // With storage wiped, this signs in afresh as another account.
                phone = SignInTo(url, "maria", "maria456");
                phone.Do("tap Настройки");
                Assert.True(phone.WaitFor("Сохранить", Wait), phone.Screen);
                phone.Do("type Старый=0000");
                phone.Do("type Новый=2468");
                phone.Do("type Повторите=2468");
                phone.Do("tap Сохранить");
                Shows(phone, "PIN-код изменён");
                // The new PIN reached the server for profile 21.
                Assert.Equal("2468", server.GetProfilePin(21));
                phone.Quit();

                // petr has no 18+ profile: no PIN to change.
                Directory.Delete(DataDir, true);
                phone = SignInTo(url, "petr", "petr789");
                phone.Do("tap Настройки");
                // Without an 18+ profile the settings page shows no data and no save button.
                Assert.True(phone.WaitFor("Нет данных", Wait), phone.Screen);
                Hides(phone, "Сохранить");
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void GuideRepliesWithoutTheServerTimeOpenNothingAndDoNotCrash()
        {
            // The relay passes requests on to the fixture and can strip one field from the replies
            // to one method.
            using var relay = new Relay(Fixture.Url);
            var phone = SignInTo(relay.Url).Guide("Кино", "Кинохит");
            // Set only after the guide is open, so the guide first loads normally and only later
            // get_epg replies lack now.
            relay.Drop = ("get_epg", "now");
            phone.Do("tap " + Tv.Rows(phone)[2].Time);
            // Without the server time the player gets no source and does not stay loading.
            Assert.True(phone.WaitFor("video: (no source)", Wait), phone.Screen);
            Hides(phone, "(loading");
            phone.Do("back");
            // Collapsed and reopened, the channel stays closed, marked "| +", with no LIVE row and
            // no loading line.
            phone.Do("tap Кинохит");
            phone.Do("tap Кинохит");
            Shows(phone, "Кинохит | +");
            Hides(phone, "LIVE");
            Hides(phone, "(loading");
            // Nothing went wrong along the way.
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ChannelListIsReplacedOnlyWhenItsChannelsDiffer()
        {
            var phone = SignInTo(Fixture.Url);
            phone.Do("tap Поиск");
            phone.Do("type Поиск=ул");
            // Opening a channel marks it "| -" and shows its guide rows.
            phone.Do("tap Мультландия");
            Assert.True(phone.WaitFor("LIVE", Wait), phone.Screen);
            Shows(phone, "Мультландия | -");

            // Same channels: the list, with its open guide, stays.
            phone.Do("type Поиск=уль");
            Shows(phone, "Культура | +");
            Shows(phone, "Мультландия | -");
            Shows(phone, "LIVE");

            // As many channels, the last the same, the first another: a new list, nothing open.
            phone.Do("type Поиск=я");
            Shows(phone, "Россия-Центр | +");
            Shows(phone, "Мультландия | +");
            Hides(phone, "LIVE");
            // The earlier result's absence shows that the list was replaced rather than merged.
            Hides(phone, "Культура");
        }

        [Fact]
        public void StorageIsOnDiskWithoutTheAppSleeping()
        {
            var phone = SignInTo(Fixture.Url);
            var session = StoredSession(phone);
            // Written straight into storage, in an order other than the medialist's.
            phone.Invoke(() => FreshIOC.Container.Resolve<UserInfoStorage>().FavoritesChannelsIds = new List<int> { 110, 105 });

            // Relaunched without Quit (no sleep, which would save the properties too).
            phone = Launch();
            // The stored session skips the sign-in and opens the tabs.
            Shows(phone, "tabs: [Категории]");
            Assert.Equal(session, StoredSession(phone));
            phone.Do("tap Избранное");
            // Medialist order, not the order stored.
            Assert.Matches("Кинохит[^\n]*\n[^\n]*Спорт-1", phone.Screen);
            // Only the stored favourites are listed.
            Hides(phone, "Первый городской");
        }

        [Fact]
        public void StateContainerShowsErrorViewThenRetryLoadsTheGrid()
        {
            var server = new TvServer.Server { Log = null };
            var url = server.Start(0);
            // Kept so the restarted server listens on the same URL the app has stored.
            var port = new Uri(url).Port;
            // Stores a session, then stops the server, so the next launch fails to connect.
            SignInTo(url).Quit();
            server.Stop();

            var phone = Launch(url);
            Assert.True(phone.WaitFor("Ошибка соединения", Wait), phone.Screen);
            // Dismissing the alert leaves the error view in place of the grid.
            phone.Do("ok");
            Shows(phone, "Ошибка");
            Hides(phone, "Спорт");

            // Restarted on the same port, so the app's stored URL reaches it again.
            server.Start(port);
            try
            {
                // Retry loads again, and the grid replaces the error view.
                phone.Do("tap Повторить");
                Assert.True(phone.WaitFor("Спорт", Wait), phone.Screen);
                Hides(phone, "Ошибка");
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
