/*
 * Parses an XML document into a text table. Each "unit" element two levels below the root supplies
 * an id attribute and the text of the "target" element inside its first child. The language comes
 * from the root's trgLang attribute.
 */
using System.Xml;

namespace ZALVITIX.Core.Localization {
    public static class LocalizedTextXmlReader {
        public static ILocalizedTextSource ReadLocalizedText(XmlDocument xmlDoc) {
            LocalizedTextSource result = new LocalizedTextSource();
            XmlElement root = xmlDoc.DocumentElement;
            // Only grandchildren of the root are checked, so units placed directly under the root
            // or nested deeper are ignored.
            for(int i = 0; i < root.ChildNodes.Count; i++) {
                XmlNode fileNode = root.ChildNodes[i];
                for(int j = 0; j < fileNode.ChildNodes.Count; j++) {
                    XmlNode unitNode = fileNode.ChildNodes[j];
                    if(unitNode.Name == "unit") {
                        // A unit without an id attribute throws here.
                        string id = unitNode.Attributes["id"].InnerText;
                        string translatedText = ReadTargetText(unitNode);
                        result.AddLocalizedText(id, translatedText);
                    }
                }
            }
            return result;
        }

        public static string ReadLanguageID(XmlDocument xmlDoc) {
            XmlElement root = xmlDoc.DocumentElement;
            string languageID = root.Attributes["trgLang"].InnerText;
            return languageID;
        }

        private static string ReadTargetText(XmlNode unitNode) {
            // Only the first child is examined. A missing target gives empty text, but a unit with
            // no children throws.
            XmlNode segmentNode = unitNode.FirstChild;
            XmlElement targetElement = segmentNode["target"];
            if(targetElement != null) {
                return targetElement.InnerText;
            }
            return string.Empty;
        }
    }
}
