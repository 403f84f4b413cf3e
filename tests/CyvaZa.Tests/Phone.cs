using System;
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

        public async Task DisposeAsync() => await Server.DisposeAsync();

        /// <summary>A verified account that no other test uses.</summary>
        public User NewUser()
        {
            Store.Gate.Wait();
            try
            {
                var id = Store.Users.Max(u => u.Id) + 1;
                var user = new User { Id = id, FirstName = "Test" + id, LastName = "User", Email = $"user{id}@example.com", Password = "pass-" + id, Phone = "+1555" + id, TimeZone = "UTC", Language = "en", Verified = true };
                Store.Users.Add(user);
                return user;
            }
            finally { Store.Gate.Release(); }
        }

        /// <summary>A new phone with the app started on it.</summary>
        public Driver NewPhone() => Driver.Start(Path.Combine(Path.GetTempPath(), "cyvaza-phone-" + Guid.NewGuid().ToString("N")));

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
