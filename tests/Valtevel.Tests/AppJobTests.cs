using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using FreshMvvm;
using Host;
using Rg.Forms.Data.RgTabbedPage;
using Valtevel.ViewModels.Pages;
using Valtevel.Views.Pages.Base;
using Valtevel.Services.RestRpc;
using Valtevel.Services.Storages;
using Xunit;

namespace Valtevel.Tests
{
    /// <summary>One short test a job (launch, sign-in, sign-up, categories, favourites, search, settings, tabs), each through the app as a user drives it.</summary>
    public class AppJobTests : AppTest
    {
        public AppJobTests(ServerFixture fixture) : base(fixture) { }

        /// <summary>
        /// How long WaitFor may take for screens that appear after a server call.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        /// <summary>Signs in and waits for the categories grid.</summary>
        private Phone Home()
        {
            var phone = SignIn();
            // The screen text is the failure message, so a timeout shows what was on screen
            // instead.
            Assert.True(phone.WaitFor("Спорт", Wait), phone.Screen);
            return phone;
        }

        /// <summary>
        /// Shows and Hides read the screen once and don't wait, so call WaitFor first where the
        /// text appears only after a server call.
        /// </summary>
        internal static void Shows(Phone phone, string text)
        {
            var screen = phone.Screen;
            Assert.True(screen.Contains(text), "'" + text + "' not on\n" + screen);
        }

        internal static void Hides(Phone phone, string text)
        {
            var screen = phone.Screen;
            Assert.False(screen.Contains(text), "'" + text + "' on\n" + screen);
        }

        [Fact]
        public void Job1_LaunchShowsSignInWithoutSessionAndMainTabsWithOne()
        {
            // On a new data folder there is no session, so the sign-in form shows. After Home
            // signs in and quits, the next launch on the same folder opens straight to the tabs
            // with Категории selected, which the brackets mark.
            var phone = Launch();
            Shows(phone, "Войти");
            Hides(phone, "tabs:");

            Home().Quit();
            phone = Launch();
            Shows(phone, "tabs: [Категории] | Избранное | Поиск | Настройки");
            Hides(phone, "Войти");
        }

        [Fact]
        public void Job2_SignInRefusesWrongPasswordThenStoresSessionAndDeviceId()
        {
            // A wrong password shows the error that "ok" dismisses; the login field still holds
            // ivan, so only the password is typed again.
            var phone = SignIn("ivan", "wrong");
            Assert.True(phone.WaitFor("Неверный логин или пароль", Wait), phone.Screen);
            Hides(phone, "tabs:");

            phone.Do("ok");
            phone.Do("type Пароль=ivan123");
            phone.Do("tap Войти");
            Assert.True(phone.WaitFor("Выберите категорию", Wait), phone.Screen);
            // Read through Invoke from the running app's container; the session kept in storage
            // must be the same one the RPC service sends.
            var (session, deviceId) = phone.Invoke(() =>
            {
                var storage = FreshIOC.Container.Resolve<UserInfoStorage>();
                return (storage.SessionId, storage.DeviceId);
            });
            Assert.False(string.IsNullOrEmpty(deviceId));
            Assert.Equal(phone.Invoke(() => RestRpcService.SessionId), session);
            phone.Quit();
            // Kept on disk: the next launch skips sign-in.
            var stored = File.ReadAllText(Path.Combine(DataDir, "properties.json"));
            Assert.Contains(session, stored);
            Assert.Contains(deviceId, stored);
        }

        [Fact]
        public void Job3_SignUpMailsContactsOrSaysMailIsNotConfigured()
        {
            // With an outbox folder set, the sign-up mail is written there as a file, and Single
            // fails unless exactly one file was written.
            Outbox = Path.Combine(DataDir, "outbox");
            var phone = Launch();
            phone.Do("tap Регистрация");
            phone.Do("type ФИО=Пётр Сидоров");
            phone.Do("type Email=petr@mail.example");
            phone.Do("type Телефон=+79001234567");
            phone.Do("tap Регистрация");
            var mail = File.ReadAllText(Directory.GetFiles(Outbox).Single());
            Assert.Contains("To: " + Config.DefaultRegistrationEmail, mail);
            Assert.Contains("Пётр Сидоров", mail);
            Assert.Contains("petr@mail.example", mail);
            Assert.Contains("+79001234567", mail);

            // Вход goes back to the sign-in form, which has no ФИО field.
            phone.Do("tap Вход");
            Shows(phone, "Войти");
            Hides(phone, "ФИО");
            phone.Quit();

            // Relaunching without an outbox makes the same sign-up report that mail isn't
            // configured, here with only the name filled in.
            Outbox = null;
            phone = Launch();
            phone.Do("tap Регистрация");
            phone.Do("type ФИО=Пётр Сидоров");
            phone.Do("tap Регистрация");
            Shows(phone, "Почта на устройстве не настроена");
        }

        [Fact]
        public void Job4_CategoriesGridOpensChannelsAndRefreshReloads()
        {
            var phone = Home();
            Shows(phone, "Общие | Кино | Детские");

            // The Кино category lists Кинохит and the 18+ channel but not Первый городской.
            phone.Do("tap Кино");
            Shows(phone, "< Кино");
            Shows(phone, "Кинохит");
            Shows(phone, "Ночной клуб 18+");
            Hides(phone, "Первый городской");

            phone.Do("back");
            // The log is captured only around the refresh, so the check sees the reload's request
            // and not the sign-in's. Synchronized is used because the server writes from its own
            // request tasks. The finally block sets it back to null so later tests stay silent.
            var log = new StringWriter();
            Fixture.Server.Log = TextWriter.Synchronized(log);
            try
            {
                phone.Do("refresh");
                Assert.Contains("get_playlists ivan -> ok", log.ToString());
            }
            finally
            {
                Fixture.Server.Log = null;
            }
            Shows(phone, "Общие | Кино | Детские");
        }

        [Fact]
        public void Job6_StarredChannelIsInFavouritesAcrossLaunches()
        {
            var phone = Home();
            // Favourites start without Культура because each test has its own data folder.
            phone.Do("tap Избранное");
            Hides(phone, "Культура");

            phone.Do("tap Категории");
            phone.Do("tap Общие");
            phone.Do("tap Культура");
            // After LIVE, the star shows as star.png; tapping it switches to star_selected.png,
            // and the channel then appears under Избранное.
            phone.Do("tap LIVE");
            Shows(phone, "[star.png]");
            phone.Do("tap star");
            Shows(phone, "[star_selected.png]");
            phone.Do("tap Избранное");
            Shows(phone, "Культура");
            Hides(phone, "Первый городской");
            phone.Quit();

            // Relaunching on the same data folder still shows Культура, so favourites are kept on
            // disk.
            phone = Launch();
            phone.Do("tap Избранное");
            Shows(phone, "Культура");
        }

        [Fact]
        public void Job7_SearchFiltersChannelsAsOneTypes()
        {
            var phone = Home();
            phone.Do("tap Поиск");
            Shows(phone, "Ночной клуб 18+");
            // Upper-case КИНО still matches Кинохит and Дом кино, so the filter ignores case;
            // typing Дом then replaces the query rather than adding to it.
            phone.Do("type Поиск=КИНО");
            Shows(phone, "Кинохит");
            Shows(phone, "Дом кино");
            Hides(phone, "Первый городской");
            phone.Do("type Поиск=Дом");
            Shows(phone, "Дом кино");
            Hides(phone, "Кинохит");
        }

        [Fact]
        public void Job11_SettingsChangesPinOnServerAndClearsFieldsOnLeaving()
        {
            // Its own server, so the shared one keeps ivan's PIN for other tests.
            var server = new TvServer.Server { Log = null };
            var url = server.Start(0);
            try
            {
                var phone = Launch(url);
                phone.Do("type Логин=ivan");
                phone.Do("type Пароль=ivan123");
                phone.Do("tap Войти");
                phone.Do("tap Настройки");
                Assert.True(phone.WaitFor("Сохранить", Wait), phone.Screen);
                // The save succeeds with 1234 as the old PIN of this fresh server's data.
                // GetProfilePin(12) then reads the new value from the server's memory.
                phone.Do("type Старый=1234");
                phone.Do("type Новый=5678");
                phone.Do("type Повторите=5678");
                phone.Do("tap Сохранить");
                Shows(phone, "PIN-код изменён");
                Assert.Equal("5678", server.GetProfilePin(12));
                // After a save the old-PIN entry is empty again.
                Shows(phone, "<Старый PIN-код: >");

                // Text typed and then left by switching tabs is gone on return, so the page clears
                // its fields whenever it is left, not only after a save.
                phone.Do("type Старый=5678");
                phone.Do("tap Категории");
                phone.Do("tap Настройки");
                Assert.True(phone.WaitFor("Сохранить", Wait), phone.Screen);
                Shows(phone, "<Старый PIN-код: >");
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void Job13_TabSwitchesAndOpenTabReturnsToItsFirstPage()
        {
            // Tapping the open tab Категории while it shows the Общие channel list goes back to
            // its first page.
            var phone = Home();
            phone.Do("tap Избранное");
            Shows(phone, "== Избранное ==");
            Shows(phone, "tabs: Категории | [Избранное] | Поиск");
            phone.Do("tap Категории");
            phone.Do("tap Общие");
            Shows(phone, "== < Общие ==");
            phone.Do("tap Категории");
            Shows(phone, "== Выберите категорию ==");
            Shows(phone, "tabs: [Категории] | Избранное");

            // Switching by page model finds the tab through its navigation wrapper.
            var tabs = phone.Invoke(() => (FreshTabbedNavigationPage)FreshIOC.Container.Resolve<IFreshNavigationService>(Constants.DefaultNavigationServiceName));
            Assert.IsType<SettingsPageModel>(phone.Invoke(() => tabs.SwitchSelectedRootPageModel<SettingsPageModel>().Result));
            Shows(phone, "tabs: Категории | Избранное | Поиск | [Настройки]");

            // A new set of tabs without the open one: the first of them opens.
            phone.Invoke(() => tabs.Children = new ObservableCollection<RgTabbedPageConfig>(tabs.Children.Skip(1).Take(2)));
            Shows(phone, "tabs: [Избранное] | Поиск");
            Shows(phone, "== Избранное ==");
        }
    }
}
