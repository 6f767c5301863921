/*
 * Translates the installer's English texts into the language of the current culture
 * (CultureInfo.CurrentCulture, which the setup app sets for its Chinese edition). Each culture's
 * dictionary is an embedded XML file, Localizer/{culture name}.xml, loaded once on first use; a
 * text missing from it, or a culture without one, keeps its English. InitTranslateConverter also
 * puts the TranslateConverter into the application's resources for the views' captions.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Installer.Helpers;

namespace Installer.Localizer
{
    public class Translator
    {
        private const string ConverterResourceKey = "TranslateConverter";

        private const string DictionaryResourceFormat = "Installer.Localizer.{0}.xml";

        /// <summary>
        /// Texts by English text, by culture name
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _dictionaries = new Dictionary<string, Dictionary<string, string>>();

        public static Translator Instance { get; } = new Translator();

        public void InitTranslateConverter()
        {
            GetDictionary(CultureInfo.CurrentCulture.Name);

            System.Windows.Application.Current.Resources[ConverterResourceKey] = new TranslateConverter();
        }

        internal string Translate(string text)
        {
            return GetDictionary(CultureInfo.CurrentCulture.Name).TryGetValue(text, out string translated) ? translated : text;
        }

        private Dictionary<string, string> GetDictionary(string cultureName)
        {
            lock (_dictionaries)
            {
                if (!_dictionaries.TryGetValue(cultureName, out Dictionary<string, string> texts))
                {
                    texts = new Dictionary<string, string>();

                    using (Stream stream = typeof(Translator).Assembly.GetManifestResourceStream(string.Format(DictionaryResourceFormat, cultureName)))
                    {
                        if (stream != null)
                        {
                            foreach (XElement text in XDocument.Load(stream).Root.Elements("Text"))
                            {
                                texts[(string)text.Attribute("Key")] = text.Value;
                            }
                        }
                    }

                    _dictionaries[cultureName] = texts;
                }

                return texts;
            }
        }
    }

    public static class TranslatorExtensions
    {
        /// <summary>
        /// The current culture's text, else the text itself
        /// </summary>
        public static string Translate(this string text) => Translator.Instance.Translate(text);

        public static string ReplaceAppName(this string text) => text.Replace("<AppName>", ApplicationHelper.Data.Custom.ApplicationName);
    }
}
