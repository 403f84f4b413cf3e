// Stand-in for the backend's push registry: the device tokens (FCM or Baidu) the app reports for its user.
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public sealed record PushToken(int UserId, string Email, string Token, string Platform);

    public sealed partial class Store
    {
        public List<PushToken> PushTokens { get; } = new List<PushToken>();
    }

    public static class Push
    {
        public sealed record Notif(string Token, string Platform, string Email);

        public static void Map(WebApplication app, Store store)
        {
            app.MapGroup("/api").RequireToken(store).MapPost("/user/notification", (HttpContext context, Notif n) =>
            {
                if (string.IsNullOrEmpty(n.Token) || n.Platform is not ("GOOGLE" or "BAIDU"))
                    return Results.UnprocessableEntity(new { message = "A token and a platform (GOOGLE or BAIDU) are required." });
                store.PushTokens.RemoveAll(t => t.Token == n.Token);
                store.PushTokens.Add(new PushToken(context.Session().User.Id, n.Email, n.Token, n.Platform));
                return Results.Ok(new { });
            });
        }
    }
}
