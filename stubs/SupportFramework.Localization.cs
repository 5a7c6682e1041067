// Stand-in for the vendor support framework's translations (HP.SupportFramework.Localization),
// which is not available here. Its strings table is Strings.xml, embedded beside it.
using System.Xml;
using HP.SupportFramework.Common.AppProperties;

namespace HP.SupportFramework.Localization
{
    public class Translations
    {
        public static readonly Translations Instance = new Translations();

        private readonly XmlDocument _strings = new XmlDocument();

        public Translations()
        {
            using (var stream = typeof(Translations).Assembly.GetManifestResourceStream("Strings.xml"))
            {
                _strings.Load(stream);
            }
        }

        /// <summary>
        /// The text of the key in the UI language, else in en-US, else the key itself.
        /// </summary>
        public string GetTranslationFromKey(string key)
        {
            foreach (string language in new[] { SupportAssistantCommon.UILanguage, "en-US" })
            {
                XmlElement languageNode = _strings.DocumentElement[language];
                XmlElement text = languageNode == null ? null : languageNode[key];
                if (text != null)
                    return text.InnerText;
            }
            return key;
        }
    }
}
