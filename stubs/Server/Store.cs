// Stand-in for the backend's database, SMS and mail services: the in-memory state, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public sealed class User
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public string SchoolCode { get; set; }
        public string Nickname { get; set; }
        public int? Sex { get; set; }
        public string TimeZone { get; set; }
        public string Language { get; set; }
        public bool Verified { get; set; }
        public bool Enterprise { get; set; }
        public Wallet Wallet { get; set; } = new Wallet();
    }

    public sealed class Page
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public sealed record Verification(string Id, int UserId, string Code);
    public sealed record Sent(string Channel, string To, string Text);
    public sealed record Session(string Token, User User);

    /// <summary>All state; requests run one at a time under Gate, and a test touching the state takes it too.</summary>
    public sealed partial class Store
    {
        public SemaphoreSlim Gate { get; } = new SemaphoreSlim(1, 1);
        public List<User> Users { get; set; } = new List<User>();
        public Dictionary<string, string> Languages { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, Dictionary<string, Page>> Pages { get; set; } = new Dictionary<string, Dictionary<string, Page>>();
        public Dictionary<string, int> Tokens { get; } = new Dictionary<string, int>();
        public Dictionary<string, Verification> Verifications { get; } = new Dictionary<string, Verification>();
        public List<Sent> Outbox { get; } = new List<Sent>();

        public static Store Load(string path) => JsonSerializer.Deserialize<Store>(File.ReadAllText(path), BackendServer.Json);

        public User FindUser(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public string IssueToken(User user)
        {
            var token = NewId();
            Tokens[token] = user.Id;
            return token;
        }

        public Session SessionOf(HttpRequest request)
        {
            if (!AuthenticationHeaderValue.TryParse(request.Headers.Authorization, out var header) || header.Scheme != "Token" || header.Parameter == null)
                return null;
            var parts = header.Parameter.Split('=', 2);
            if (parts.Length < 2 || parts[0].Trim() != "token" || !Tokens.TryGetValue(parts[1].Trim('"'), out var id))
                return null;
            return new Session(parts[1].Trim('"'), Users.First(u => u.Id == id));
        }

        /// <summary>The server's SMS and mail: the message is kept in Outbox and written to the console.</summary>
        public void Send(string channel, string to, string text)
        {
            Outbox.Add(new Sent(channel, to, text));
            Console.WriteLine($"[{channel} to {to}] {text}");
        }

        public static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        public static object Info(User u, string token) => new { id = u.Id.ToString(), token, u.FirstName, u.LastName, u.Email, u.Nickname, u.Sex, u.TimeZone, u.Language, u.Phone,
            account = new { minutes_of_tutoring = u.Wallet.MinutesOfTutoring, minutes_of_group_class = u.Wallet.MinutesOfGroupClass }, school = new { is_enterprise = u.Enterprise } };
    }

    public static class StoreRouting
    {
        /// <summary>Endpoints of the group answer 401 without a valid `Authorization: Token token=…`.</summary>
        public static RouteGroupBuilder RequireToken(this RouteGroupBuilder group, Store store) => group.AddEndpointFilter(async (ctx, next) =>
        {
            var session = store.SessionOf(ctx.HttpContext.Request);
            if (session == null)
                return Results.Unauthorized();
            ctx.HttpContext.Items[typeof(Session)] = session;
            return await next(ctx);
        });

        public static Session Session(this HttpContext context) => (Session)context.Items[typeof(Session)];

        public static void UseGate(this WebApplication app, Store store) => app.Use(async (context, next) =>
        {
            await store.Gate.WaitAsync();
            try { await next(context); }
            finally { store.Gate.Release(); }
        });
    }
}
