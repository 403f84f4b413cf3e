using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;

namespace CyvaZa.Services.Localization
{
    internal sealed class LocalizationService : ILocalizationService
    {
        private readonly List<LanguageObject> _languages = new List<LanguageObject>
        {
            new LanguageObject(new CultureInfo("en"), "English"),
            new LanguageObject(new CultureInfo("zh-CN"), "中文")
        };

        private LanguageObject _current;

        public LocalizationService()
        {
            // Compares two-letter codes, so zh-TW still selects zh-CN; any other language falls
            // back to English at index 0.
            _current = _languages.Find(l => l.CultureInfo.TwoLetterISOLanguageName == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                       ?? _languages[0];
            LoadStrings(_current);
        }

        public IEnumerable<LanguageObject> GetLanguages() => _languages;

        public LanguageObject GetCurrentLanguage() => _current;

        public Task SetLanguageAsync(LanguageObject language)
        {
            _current = language;
            // Sets both the current thread's UI culture and the default for new threads.
            CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = language.CultureInfo;
            LoadStrings(language);
            return Task.CompletedTask;
        }

        private static void LoadStrings(LanguageObject language)
        {
            // The resource name comes from the culture name, e.g. Strings.zh-CN.json. A missing
            // resource yields a null stream, and the reader then throws.
            using (var stream = typeof(LocalizationService).Assembly.GetManifestResourceStream($"Strings.{language.CultureInfo.Name}.json"))
            using (var reader = new StreamReader(stream))
                _.Strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
        }
    }
}
