using System.Xml;
using System.Collections.Generic;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Mobile.Utils
{
    /// <summary>
    /// This is responsible for parsing user specific settings about the ZALVITIX 
    /// connector for the Client application. 
    /// 
    /// These details are saved this way instead of Unity's standard
    /// player settings because Unity's default player settings serialization does
    /// not translate to git well.
    /// </summary>
    public class ClientConfigFileReader
    {
        public string TargetAndroidStore { get; private set; }

        public IEnumerable<XmlDocument> UiLocalizedTextFiles { get; private set; }

        public string InitialEpisodeID { get; private set; }

        public ClientConfigFileReader(string fileName)
        {
            string text = StreamingAssetsReader.ReadFileString(fileName);
            JToken deserializedTokens = JToken.Parse(text);

            // Value returns null when a key is absent; no default is set.
            TargetAndroidStore = deserializedTokens.Value<string>("target-android-store");

            //get relative path
            //eg "ZALVITIX/UI/UiText-en-US.xml"
            JArray ressourcesRelPaths = deserializedTokens.Value<JArray>("localized-ui-text-paths");
            List<XmlDocument> loadedFiles = new List<XmlDocument>();
            if (null != ressourcesRelPaths)
            {
                foreach (JToken t in ressourcesRelPaths)
                {
                    string s = t.Value<string>();
                    string fileText = StreamingAssetsReader.ReadFileString(s);

                    XmlDocument doc = new XmlDocument();
                    // Malformed XML throws and aborts the whole constructor.
                    doc.LoadXml(fileText);
                    loadedFiles.Add(doc);

                }
            }
            UiLocalizedTextFiles = loadedFiles;

            InitialEpisodeID = deserializedTokens.Value<string>("initial-episode-id");
        }
    }

}
