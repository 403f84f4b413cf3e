using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyvaZa.Services.Localization
{
    public interface ILocalizationService
    {
        IEnumerable<LanguageObject> GetLanguages();
        LanguageObject GetCurrentLanguage();
        /// <summary>
        /// LocalizationService completes synchronously.
        /// </summary>
        Task SetLanguageAsync(LanguageObject language);
    }
}
