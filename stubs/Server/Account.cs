// Stand-in for the backend's account API: login, sign-up, verification codes, password reset, language, logout.
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class Account
    {
        public sealed record Credentials(string Email, string Password);
        public sealed record Registration(string FirstName, string LastName, string Email, string Password, string ConfirmPassword, string Phone, string SchoolCode);
        public sealed record CodeRequest(string Email, string Method);
        public sealed record CodeAnswer(string Token, string Code);
        public sealed record Choice(string Data);

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/api/login/email", (Credentials c) =>
            {
                if (string.IsNullOrWhiteSpace(c.Email) || string.IsNullOrEmpty(c.Password))
                    return Error(400, "MISSING_CREDENTIALS", "Please enter your email and password.");
                var user = store.FindUser(c.Email);
                if (user == null || user.Password != c.Password)
                    return Error(401, "INVALID_CREDENTIALS", "The email or password is incorrect.");
                if (!user.Verified)
                    return Error(403, "VERIFICATION_REQUIRED", "Please verify your account before signing in.");
                return Results.Ok(new { user = Store.Info(user, store.IssueToken(user)) });
            });

            app.MapPost("/api/register", (Registration r) =>
            {
                var blank = new[] { ("first_name", r.FirstName), ("last_name", r.LastName), ("email", r.Email), ("password", r.Password), ("phone", r.Phone) }
                    .FirstOrDefault(f => string.IsNullOrWhiteSpace(f.Item2)).Item1;
                if (blank != null)
                    return Problem(400, char.ToUpper(blank[0]) + blank[1..].Replace('_', ' ') + " cannot be blank.", blank);
                if (r.Password != r.ConfirmPassword)
                    return Problem(400, "Passwords do not match.", "confirm_password");
                if (store.FindUser(r.Email) != null)
                    return Problem(422, "User already exists.", "email");
                var user = new User
                {
                    Id = store.Users.Select(u => u.Id).DefaultIfEmpty().Max() + 1,
                    FirstName = r.FirstName.Trim(), LastName = r.LastName.Trim(), Email = r.Email.Trim(), Password = r.Password,
                    Phone = r.Phone.Trim(), SchoolCode = r.SchoolCode, TimeZone = "UTC", Language = store.Languages.Keys.First()
                };
                store.Users.Add(user);
                return Results.Ok(new { user = Store.Info(user, null) });
            });

            app.MapPost("/api/request/verify", (CodeRequest r) =>
            {
                var user = store.FindUser(r.Email);
                if (user == null)
                    return Results.NotFound(new { message = "No account uses this email." });
                if (r.Method != "sms" && r.Method != "email")
                    return Results.BadRequest(new { message = "Choose sms or email." });
                foreach (var old in store.Verifications.Values.Where(v => v.UserId == user.Id).ToList())
                    store.Verifications.Remove(old.Id);
                var verification = new Verification(Store.NewId(), user.Id, RandomNumberGenerator.GetInt32(1000000).ToString("D6"));
                store.Verifications[verification.Id] = verification;
                var text = $"Your verification code is {verification.Code}.";
                if (r.Method == "sms")
                    store.Send("SMS", user.Phone, text);
                else
                    store.Send("Mail", user.Email, text);
                return Results.Ok(new { status = "pending", verification_id = verification.Id });
            });

            app.MapPost("/api/verify", (CodeAnswer a) =>
            {
                if (a.Token == null || !store.Verifications.TryGetValue(a.Token, out var verification))
                    return Results.NotFound(new { message = "Please request a new code." });
                if (verification.Code != a.Code?.Trim())
                    return Results.UnprocessableEntity(new { message = "The code is incorrect." });
                store.Verifications.Remove(verification.Id);
                var user = store.Users.First(u => u.Id == verification.UserId);
                user.Verified = true;
                return Results.Ok(new { user = Store.Info(user, store.IssueToken(user)) });
            });

            app.MapPost("/api/password/reset", (Credentials c) =>
            {
                var user = store.FindUser(c.Email);
                if (user == null)
                    return Results.NotFound(new { message = "No account uses this email." });
                user.Password = Store.NewId()[..10];
                store.Send("Mail", user.Email, $"Your password has been reset. Sign in with your new password: {user.Password}");
                return Results.Ok(new { status = "sent" });
            });

            var api = app.MapGroup("/api").RequireToken(store);

            api.MapGet("/languages", () => Results.Ok(new { languages = JsonSerializer.Serialize(store.Languages) }));

            api.MapPost("/languages", (HttpContext context, Choice choice) =>
            {
                var session = context.Session();
                if (choice.Data == null || !store.Languages.ContainsKey(choice.Data))
                    return Results.BadRequest(new { message = "Unknown language." });
                session.User.Language = choice.Data;
                return Results.Ok(Store.Info(session.User, session.Token));
            });

            api.MapPost("/logout", (HttpContext context) =>
            {
                store.Tokens.Remove(context.Session().Token);
                return Results.NoContent();
            });
        }

        static IResult Error(int status, string code, string message) => Results.Json(new { code, message }, statusCode: status);

        static IResult Problem(int status, string detail, string field) =>
            Results.Json(new { status, title = "Sign up failed", detail, source = new { pointer = "/" + field } }, statusCode: status);
    }
}
