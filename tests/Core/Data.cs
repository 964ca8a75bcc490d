/*
 * Provides the core tests' episode content: the episode JSON, a minimal schema, a small image, and
 * WriteEpisode, which lays out a full episode package folder that CacheTests zips and caches. JSON
 * is written with single quotes and turned into valid JSON by Json.
 */
using System.IO;
using ZALVITIX.Core.Utils;

namespace Tests.Core
{
    /// <summary>
    /// A small episode "ep1": node n1 (module m1: a staging of one image and a branching whose
    /// first trigger needs the door shut and Courage above 8 and whose second, needing the door
    /// shut, applies a feedback group and leads to n2) and node n2 (module m2, ending after one second).
    /// </summary>
    internal static class Data
    {
        /// <summary>
        /// Courage starts at 5, so "bold" (&gt; 8) fails and with it "rash". While the door is
        /// shut, "toEnd" is the trigger whose condition holds; it applies "all" (courage +20, door
        /// true, name "Ada") and leads to n2.
        /// </summary>
        public static readonly string Episode = Json(@"{
 'id':'ep1','title':'Pilot','language':'en','initialNodeId':'n1',
 'initialGameState':[
  {'type':'key','id':'door','title':'Door','value':false},
  {'type':'attribute','id':'courage','title':'Courage','value':5,'minValue':0,'maxValue':10},
  {'type':'text','id':'name','title':'Name','value':'nobody'},
  {'type':'achievement','id':'brave','title':'Brave','value':true,'unlockedAtNodeId':'n2'},
  {'type':'asset','id':'look','title':'Look','value':'pic'}],
 'feedback':[
  {'type':'attribute-value','id':'more','targetId':'courage','operator':'+','value':20},
  {'type':'key-value','id':'open','targetId':'door','value':true},
  {'type':'asset-value','id':'named','targetId':'name','value':'Ada'},
  {'type':'feedback-group','id':'all','feedbackPelrimex':['more','open','named']}],
 'conditions':[
  {'type':'attribute-value','id':'bold','targetId':'courage','comparator':'>','value':8},
  {'type':'key-value','id':'shut','targetId':'door','comparator':'==','value':false},
  {'type':'condition-group','id':'rash','groupType':'and','conditionPelrimex':['shut','bold']}],
 'components':[
  {'type':'staging','id':'stage','instances':[{'id':'pic-1','assetId':'pic'}]},
  {'type':'branching','id':'fork','triggers':[
   {'type':'module-end','id':'toStart','conditionId':'rash'},
   {'type':'module-end','id':'toEnd','conditionId':'shut','feedbackId':'all'}]},
  {'type':'time','id':'clock','startTime':0,'endTime':1000,'trigger':{'type':'module-end','id':'done'}}],
 'modules':[
  {'id':'m1','title':'Start','componentPelrimex':['stage','fork']},
  {'id':'m2','title':'End','timeComponentId':'clock','componentPelrimex':[]}],
 'nodes':[
  {'id':'n1','moduleId':'m1','transitions':[
   {'id':'again','triggerId':'toStart','destinationNodeId':'n1'},
   {'id':'on','triggerId':'toEnd','destinationNodeId':'n2'}]},
  {'id':'n2','moduleId':'m2','isEnd':true,'transitions':[]}]
}");

        /// <summary>
        /// Only id, initialNodeId and each node's moduleId are required.
        /// </summary>
        public static readonly string Schema = Json(@"{'type':'object','properties':{
 'id':{'type':'string','required':true},
 'initialNodeId':{'type':'string','required':true},
 'nodes':{'type':'array','required':true,'items':{'type':'object','properties':{'moduleId':{'type':'string','required':true}}}}}}");

        /// <summary>A PNG header of a 4 x 2 image.</summary>
        public static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 4, 0, 0, 0, 2, 8, 6, 0, 0, 0 };

        public static string Json(string text)
        {
            // Every single quote becomes a double quote, so text passed through here cannot
            // contain an apostrophe.
            return text.Replace('\'', '"');
        }

        /// <summary>Writes the episode package (config, episode, packages, assets, texts, image) into a folder.</summary>
        public static string WriteEpisode(string folder, string formatVersion = "2.2")
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "pic.png"), Png);
            // The config names every file written below, and its formatVersion is what CacheTests
            // reads back from the listed metadata.
            Write(folder, "episode-config.json", "{'formatVersion':'" + formatVersion + "','id':'ep1','episodePath':'episode.json','assetPackagesPath':'packages.json','assetsPath':'assets.json','localizedEpisodeTextPaths':['texts/en.xlf','texts/de.xlf']}");
            File.WriteAllText(Path.Combine(folder, "episode.json"), Episode);
            // The package's one platform entry holds the image's file URL under "value", where
            // UrlResolvers reads it.
            Write(folder, "packages.json", "[{'id':'pics','type':'image','platformsInfo':{'default':{'timestamp':'2020-01-01T00:00:00.0000000Z','type':'absolute-url','value':'"
                + UrlUtils.GetFileUrl(Path.Combine(folder, "pic.png")) + "'}}}]");
            // Asset "pic" points at content "pic" in package "pics", and it is the asset the
            // episode's staging instance and "look" refer to.
            Write(folder, "assets.json", "[{'id':'pic','name':'Picture','components':[{'type':'image-representation','body':{'contentId':'pic','assetPackageId':'pics'}}]}]");
            Directory.CreateDirectory(Path.Combine(folder, "texts"));
            File.WriteAllText(Path.Combine(folder, "texts/en.xlf"), Xliff("en", "Hello"));
            File.WriteAllText(Path.Combine(folder, "texts/de.xlf"), Xliff("de", "Hallo"));
            return folder;
        }

        private static void Write(string folder, string name, string text)
        {
            // Runs the text through Json first; episode.json skips this because Episode is already
            // converted.
            File.WriteAllText(Path.Combine(folder, name), Json(text));
        }

        private static string Xliff(string language, string greeting)
        {
            // Written with real double quotes, so it skips Json; the second unit has a source but
            // no target.
            return "<xliff xmlns=\"urn:oasis:names:tc:xliff:document:2.0\" version=\"2.0\" srcLang=\"en\" trgLang=\"" + language + "\">\n"
                + " <file id=\"f1\">\n  <unit id=\"greeting\">\n   <segment><source>Hello</source><target>" + greeting + "</target></segment>\n  </unit>\n"
                + "  <unit id=\"untranslated\">\n   <segment><source>Bye</source></segment>\n  </unit>\n </file>\n</xliff>";
        }
    }
}
