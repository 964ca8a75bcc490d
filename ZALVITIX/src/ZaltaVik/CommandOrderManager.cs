/*
 * Collects, in depth-first order, the Fungus commands reachable from the block named "Start" on
 * the GameObject named "Flowchart", following Call and Menu targets into other blocks. The
 * commands go into one shared static list with no duplicates. ExportCommandOrder must run first:
 * it resets that list and opens an XML record (assetinfo.xml) whose AssetBundle elements are keyed
 * by a filename attribute.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Fungus;

namespace ZaltaVik
{
    public class CommandOrderManager
    {
        static string startFlowchartName = "Flowchart";
        static string startBlockName = "Start";
        static CommandXml xml;
        static Flowchart[] flowcharts;
        static List<Block> blocks = new List<Block>();
        static List<Command> commands = new List<Command>();
        static Dictionary<string, Flowchart> chartdic = new Dictionary<string, Flowchart>();
        static Dictionary<string, Block> blockdic = new Dictionary<string, Block>();

        public CommandOrderManager()
        {
          
        }
        /// <summary>
        /// The list is cleared before the walk so that repeated exports do not pile up commands
        /// from earlier runs.
        /// </summary>
        public static void ExportCommandOrder()
        {
            xml = new CommandXml();
            xml.Open();
            commands.Clear();
            flowcharts = GameObject.FindObjectsOfType<Flowchart>();
            Init();
        }
        static void Init()
        {
            // The start chart is looked up by GameObject name, and its Block components sit on
            // that same GameObject. The first block whose name equals startBlockName begins the
            // walk; if no block matches, nothing is collected.
            Flowchart flowchart = GameObject.Find(startFlowchartName).GetComponent<Flowchart>();
            Block[] bs = flowchart.GetComponents<Block>();
            for (int i = 0; i < bs.Length; i++)
            {
                if (bs[i].BlockName.Equals(startBlockName))
                {
                    FindCommand(bs[i]);
                    break;
                }
            }
           
        }
        /// <summary>
        /// Each command is appended in list order, and a Call or Menu descends into its target
        /// block before the rest of the current block is read. For Start = [A, Call→B, C] with B =
        /// [D], the list becomes A, Call, D, C. A null target, such as an unset Call or Menu,
        /// simply returns.
        /// </summary>
        static void FindCommand(Block block)
        {
            if (block == null)
            {
                return;
            }
            List<Command> cs = block.CommandList;
            for (int i = 0; i < cs.Count; i++)
            {
                Command command = cs[i];
                // Add command to command list if it's not already there
                if (!CheckCommandIn(command))
                {
                    commands.Add(command);
                }
                if (command is Call)
                {
                    Call call = command as Call;
                    Block targetBlock = call.TargetBlock;
                    FindCommand(targetBlock);
                }
                else if (command is Menu)
                {
                    Menu menu = command as Menu;
                    Block targetBlock = menu.TargetBlock;
                    FindCommand(targetBlock);
                }
            }
            // The running total is logged after each block finishes, nested blocks included.
            Debug.Log("commands========" + commands.Count);
        }
        /// <summary>
        /// 检查command是否已经存在
        /// </summary>
        /// <returns></returns>
        static bool CheckCommandIn(Command command)
        {
            for (int i = 0; i < commands.Count; i++)
            {
                if (commands[i] == command)
                {
                    return true;
                }
            }
            return false;
        }
    }
    class CommandXml
    {
        static string filePath;
        static string ASSETINFO_FILE = "assetinfo.xml";
        XmlDocument xmlDoc;
        XmlNode xmlRoot;
        XmlElement xmlBundle;
        public CommandXml()
        {
           
        }
        /// <summary>
        /// An existing assetinfo.xml is reused, with its path resolved against the working
        /// directory; otherwise the document starts empty. Either way an AssetBundles root exists
        /// afterwards for UpdateCommandOrder to append to.
        /// </summary>
        public void Open()
        {
           
            filePath = ASSETINFO_FILE;
            xmlDoc = new XmlDocument();
            // A null resolver stops loading from fetching external DTDs or entities.
            xmlDoc.XmlResolver = null;
            if (File.Exists(filePath))
            {
                xmlDoc.Load(filePath);
            }
            xmlRoot = xmlDoc.SelectSingleNode("AssetBundles");
            if (xmlRoot == null)
            {
                xmlRoot = xmlDoc.CreateElement("AssetBundles");
                xmlDoc.AppendChild(xmlRoot);
            }
        }
        /// <summary>
        /// A matched element is emptied of attributes and children first. ChildNodes is live, so
        /// updateId is the child count after any append: with two existing entries, a new filename
        /// gets 3, while updating an existing one keeps 2.
        /// </summary>
        public void UpdateCommandOrder(string fileName)
        {
            XmlNodeList xmlNodeList = xmlRoot.ChildNodes;
            XmlElement xmlElement = null;
            foreach (XmlNode node in xmlNodeList)
            {
                xmlElement = (XmlElement)node;
                if (xmlElement.GetAttribute("filename") == fileName)
                {
                    break;
                }
                // This is reset when the name differs, so a loop that ends without a match leaves
                // null.
                xmlElement = null;
            }
            if (xmlElement == null)
            {
                xmlElement = xmlDoc.CreateElement("AssetBundle");
                xmlRoot.AppendChild(xmlElement);
            }
            else
            {
                xmlElement.RemoveAll();
            }
            xmlElement.SetAttribute("filename", fileName);
            xmlElement.SetAttribute("updateId", xmlNodeList.Count.ToString());
        }
        /// <summary>
        /// The document is written back to the path set in Open, then the references are dropped so
        /// that a later Open reloads from disk.
        /// </summary>
        public void Close()
        {
            if (xmlDoc != null)
            {
                xmlDoc.Save(filePath);
            }
            xmlDoc = null;
            xmlRoot = null;
            xmlBundle = null;
        }
    }

    public class FungusAssets : MonoBehaviour
    {
        
    }
}
