/*
 * Supplies localized strings to MvvmCross from a JSON dictionary embedded in this assembly. On the
 * first lookup it picks the resource by the two-letter code of CurrentLanguage, falls back to
 * English for codes it does not list, then loads and caches the map. Later lookups reuse that map
 * even if CurrentLanguage changes. A key missing from the map returns the key itself. The
 * namespace and type keys are not used in the lookup.
 */
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Platform.Exceptions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace ZalbeRia.TechMobile.Core.Localization
{
    public class TextProvider : IMvxTextProvider
    {
        /// <summary>
        /// Language codes mapped to resource file suffixes. Only en and ru are listed; any other
        /// code uses en.
        /// </summary>
        private readonly Dictionary<string, string> _dictonary = new Dictionary<string, string>
        {
            {"en", "en"},
            {"ru", "ru"}
        };
        private const string _namespace = "ZalbeRia.TechMobile.Core";

        private Dictionary<string, string> _translatedDictionary;

        public CultureInfo CurrentLanguage { get; set; }


        public TextProvider()
        {
            // Taken once when the provider is built. Change it before the first GetText call,
            // because the dictionary is loaded only once.
            CurrentLanguage = CultureInfo.CurrentUICulture;
        }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            var dictionary = GetTranslatedDictionary();

            string result = name;
            try
            {
                // A missing key throws and is caught, so the result stays the key name. A null map
                // fails the same way and also returns the key.
                result = dictionary[name];
            }
            catch { }
            return result;
        }

        public string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            var fmt = GetText(namespaceKey, typeKey, name);
            // Null or empty text is returned without formatting.
            if (string.IsNullOrEmpty(fmt))
                return fmt;

            if (formatArgs.Length == 0)
                return fmt;

            // For "Hello {0}" with the argument "world" this gives "Hello world". A translation
            // with more placeholders than arguments throws FormatException.
            return string.Format(fmt, formatArgs);
        }

        private Dictionary<string, string> GetTranslatedDictionary()
        {
            if (_translatedDictionary == null)
            {
                string text = GetTextFromEmbeddedResource();
                // Built only once and kept for the life of this provider.
                _translatedDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
            }
            return _translatedDictionary;
        }

        private string GetTextFromEmbeddedResource()
        {
            // Resource name is this prefix plus the language code, e.g. "ru" gives
            // "ZalbeRia.TechMobile.Core.Localization.ru.json".
            string embeddedLanguageFileName = "ZalbeRia.TechMobile.Core.Localization.";

            // A culture such as de-DE gives "de", which is not listed, so the English file is
            // chosen.
            if (_dictonary.ContainsKey(CurrentLanguage.TwoLetterISOLanguageName.ToLower()))
            {
                embeddedLanguageFileName += _dictonary[CurrentLanguage.TwoLetterISOLanguageName.ToLower()].ToLower() + ".json";
            }
            else
            {
                embeddedLanguageFileName += "en.json";
            }

            try
            {
                // Loads the assembly by name at run time; the resource lookup uses the exact name
                // and is case-sensitive.
                var assembly = Assembly.Load(new AssemblyName(_namespace));
                var stream = assembly.GetManifestResourceStream(embeddedLanguageFileName);

                // A missing resource returns null instead of throwing.
                if (stream == null)
                    return null;

                string text;
                using (var streamReader = new StreamReader(stream))
                {
                    text = streamReader.ReadToEnd();
                }

                return text;
            }
            catch (System.Exception exception)
            {
                // Any other failure is rethrown, wrapped with the resource name.
                throw exception.MvxWrap("Cannot load resource {0}", embeddedLanguageFileName);
            }
        }
    }
}
