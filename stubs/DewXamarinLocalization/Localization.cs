// Stand-in for DewXamarinLocalization (not served by NuGet): the members this app calls.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DewCore.Xamarin.Localization
{
    [ContentProperty(nameof(S))]
    public class _ : IMarkupExtension<string>
    {
        public static IDictionary<string, string> Strings { get; set; }

        public string S { get; set; }

        public static string GetString(string key)
        {
            var strings = Strings;
            return key != null && strings != null && strings.TryGetValue(key, out var text) ? text : key;
        }

        public string ProvideValue(IServiceProvider serviceProvider) => GetString(S);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Key))]
    public class LocalizedExtension : IMarkupExtension<string>
    {
        public string Key { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) => _.GetString(Key);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

namespace DewCore.Extensions.Strings
{
    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static string Capitalize(this string value) =>
            string.IsNullOrEmpty(value) ? value : char.ToUpper(value[0]) + value.Substring(1);

        public static string CapitalizeAllWords(this string value) =>
            value == null ? null : string.Join(" ", Array.ConvertAll(value.Split(' '), Capitalize));
    }
}
