// Stand-in for the backend's web pages that the app opens in its web viewer.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class Pages
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/tos", (string lang) => Html(store, "tos", lang));
            app.MapGet("/privacy", (string lang) => Html(store, "privacy", lang));
        }

        static IResult Html(Store store, string name, string lang)
        {
            var versions = store.Pages[name];
            var page = lang != null && versions.TryGetValue(lang, out var found) ? found : versions["en"];
            return Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{page.Title}</title></head><body><h1>{page.Title}</h1>{page.Body}</body></html>", "text/html; charset=utf-8");
        }
    }
}
