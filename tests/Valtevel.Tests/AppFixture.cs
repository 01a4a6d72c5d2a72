using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valtevel.Tests
{
    /// <summary>The server stand-in on 127.0.0.1, one for the whole run.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public TvServer.Server Server { get; } = new TvServer.Server { Log = null };
        public string Url { get; }

        public ServerFixture() => Url = Server.Start(0);

        public void Dispose() => Server.Stop();
    }

    [CollectionDefinition("app")]
    public sealed class AppCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>Starts the app on the host's phone stand-in, as a user would, against the server stand-in.</summary>
    [Collection("app")]
    public abstract class AppTest
    {
        protected readonly ServerFixture Fixture;
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "valtevel-test-" + Guid.NewGuid().ToString("N"));
        protected string Outbox;

        protected AppTest(ServerFixture fixture) => Fixture = fixture;

        /// <summary>Launches (or relaunches) the app on this test's own data folder.</summary>
        protected Phone Launch(string server = null) =>
            Phone.Start(new PhoneOptions { DataDir = DataDir, Outbox = Outbox, Server = server ?? Fixture.Url });

        protected Phone SignIn(string login = "ivan", string password = "ivan123")
        {
            var phone = Launch();
            phone.Do("type Логин=" + login);
            phone.Do("type Пароль=" + password);
            phone.Do("tap Войти");
            return phone;
        }
    }
}
