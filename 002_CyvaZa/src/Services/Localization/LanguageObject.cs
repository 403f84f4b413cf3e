using System.Globalization;

namespace CyvaZa.Services.Localization
{
    public class LanguageObject
    {
        public CultureInfo CultureInfo { get; }

        public string Name { get; }

        public LanguageObject(CultureInfo cultureInfo, string name)
        {
            CultureInfo = cultureInfo;
            Name = name;
        }

        /// <summary>
        /// Returns the display name, so a list of these objects shows "English" or "中文".
        /// </summary>
        public override string ToString() => Name;
    }
}
