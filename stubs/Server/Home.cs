// Stand-in for the backend's profile, dashboard brochures and home web pages, and the static files it serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;

namespace Server
{
    public sealed class Brochure
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Document { get; set; }
        public string Image { get; set; }
    }

    public sealed partial class Store
    {
        public Dictionary<string, List<Brochure>> Brochures { get; set; } = new Dictionary<string, List<Brochure>>();
        public Dictionary<int, byte[]> ProfilePictures { get; } = new Dictionary<int, byte[]>();
    }

    public static class Home
    {
        public sealed record Profile(string Nickname, string FirstName, string LastName, int? Sex);

        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/files/home/{name}", (HttpContext context, string name) => Serve(context, "home", name));
            app.MapGet("/about", (HttpContext context) => Serve(context, "home", "about.html"));
            app.MapGet("/student/user_guide_app", (HttpContext context) => Serve(context, "home", "user_guide.html"));
            app.MapGet("/brochure/{id}", (HttpContext context, string id) => Serve(context, "home", $"brochure-{id}.html"));
            app.MapGet("/featuredCL/{id}", (HttpContext context, string id) => Serve(context, "home", $"featured-{id}.html"));

            var api = app.MapGroup("/api").RequireToken(store);

            api.MapGet("/brochures", (HttpRequest request) => Results.Ok(store.Brochures.ToDictionary(list => list.Key, list => list.Value.Select(b =>
                new { b.Id, b.Title, b.Description, document = Url(request, b.Document), image = Url(request, b.Image) }))));

            api.MapPost("/user/profile", (HttpContext context, Profile p) =>
            {
                if (new[] { p.Nickname, p.FirstName, p.LastName }.Any(string.IsNullOrWhiteSpace) || p.Sex is not (0 or 1))
                    return Results.UnprocessableEntity(new { message = "Nickname, first name, last name and gender are required." });
                var session = context.Session();
                session.User.Nickname = p.Nickname.Trim();
                session.User.FirstName = p.FirstName.Trim();
                session.User.LastName = p.LastName.Trim();
                session.User.Sex = p.Sex;
                return Results.Ok(new { user = Store.Info(session.User, session.Token) });
            });

            api.MapPost("/profile/pic", async (HttpContext context) =>
            {
                var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files["file"] : null;
                if (file == null || file.Length == 0 || file.ContentType?.StartsWith("image/") != true)
                    return Results.BadRequest(new { message = "Send the picture as an image in the file field." });
                using var data = new MemoryStream();
                await file.CopyToAsync(data);
                store.ProfilePictures[context.Session().User.Id] = data.ToArray();
                return Results.NoContent();
            });
        }

        /// <summary>A file under files/{folder}, with Content-Length; the connection closes after it.</summary>
        public static IResult Serve(HttpContext context, string folder, string name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "files", folder, Path.GetFileName(name));
            if (!File.Exists(path))
                return Results.NotFound();
            context.Response.Headers.Connection = "close";
            return Results.File(path, new FileExtensionContentTypeProvider().TryGetContentType(path, out var type) ? type : "application/octet-stream");
        }

        /// <summary>An absolute URL on the host the request came to.</summary>
        public static string Url(HttpRequest request, string path) =>
            string.IsNullOrEmpty(path) || path.Contains("://") ? path : $"{request.Scheme}://{request.Host}{path}";
    }
}
