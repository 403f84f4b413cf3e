using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyvaZa.Device;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyvaZa.Tests
{
    /// <summary>The backend stand-in, started once in this process before the app reads its address.</summary>
    public sealed class Backend : IAsyncLifetime
    {
        public BackendServer Server { get; private set; }

        public Store Store => Server.Store;

        public async Task InitializeAsync()
        {
            Server = await BackendServer.StartAsync();
            Environment.SetEnvironmentVariable("CYVAZA_HOST", Server.Url);
            Environment.SetEnvironmentVariable("CYVAZA_STATIC_HOST", Server.Url + "/static/");
            Environment.SetEnvironmentVariable("CYVAZA_STRIPE_HOST", Server.Url);
            Environment.SetEnvironmentVariable("CYVAZA_OFFICE_HOST", Server.Url);
        }

        public async Task DisposeAsync()
        {
            await Server.DisposeAsync();
            if (phoneFolder != null)
                Directory.Delete(phoneFolder, true);
        }

        /// <summary>Reads or changes the server's state under its gate, as a request does.</summary>
        public T InStore<T>(Func<Store, T> change)
        {
            Store.Gate.Wait();
            try { return change(Store); }
            finally { Store.Gate.Release(); }
        }

        public void InStore(Action<Store> change) => InStore(s => { change(s); return 0; });

        /// <summary>A verified account that no other test uses.</summary>
        public User NewUser() => InStore(s =>
        {
            var id = s.Users.Max(u => u.Id) + 1;
            var user = new User { Id = id, FirstName = "Test" + id, LastName = "User", Email = $"user{id}@example.com", Password = "pass-" + id, Phone = "+1555" + id, TimeZone = "UTC", Language = "en", Verified = true };
            s.Users.Add(user);
            return user;
        });

        /// <summary>A new account enrolled in the given courses.</summary>
        public User Student(params int[] courses)
        {
            var user = NewUser();
            InStore(s => { foreach (var id in courses) s.Enrol(user.Id, id); });
            return user;
        }

        /// <summary>Ends the user's sign-ins on the server, so it refuses the app's requests; the tokens it ended.</summary>
        public List<string> EndSignIns(User user) => InStore(s =>
        {
            var tokens = s.Tokens.Where(t => t.Value == user.Id).Select(t => t.Key).ToList();
            tokens.ForEach(t => s.Tokens.Remove(t));
            return tokens;
        });

        string phoneFolder;

        /// <summary>A new phone with the app started on it; the data folder of the phone before it is deleted.</summary>
        public Driver NewPhone()
        {
            var done = phoneFolder;
            phoneFolder = Path.Combine(Path.GetTempPath(), "cyvaza-phone-" + Guid.NewGuid().ToString("N"));
            var phone = Driver.Start(phoneFolder);
            if (done != null)
                Directory.Delete(done, true);
            return phone;
        }

        /// <summary>A new phone on which the user has logged in and sees the tab shell.</summary>
        public Driver LoggedIn(User user)
        {
            var phone = NewPhone();
            phone.Type("Email", user.Email);
            phone.Type("Password", user.Password);
            phone.Tap("SignInButton");
            Assert.True(phone.WaitFor("Tab Dashboard"), phone.Screen());
            return phone;
        }
    }

    [CollectionDefinition("device")]
    public sealed class DeviceCollection : ICollectionFixture<Backend> { }
}
