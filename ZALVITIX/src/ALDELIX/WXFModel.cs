/*
 * Serializable data for WXF records. WXFJson holds a list of WXF entries plus the iSend and
 * iReplay integers, and each WXF nests a list of WXTF items. WXFM groups two lists of line
 * records; each line carries an id, an isSend flag and a list of strings, and WXFMLine also
 * carries a spriteId.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ALDELIX
{
    [System.Serializable]
    public class WXFJson
    {
        public List<WXF> wxfList;
        public int iSend;
        public int iReplay;
    }
    [System.Serializable]
    public class WXF
    {
        /// <summary>
        /// New WXF objects, and likewise new WXTF objects, start with isOpen true unless the data
        /// sets it false.
        /// </summary>
        public bool isOpen = true;
        public string id;
        public string name;
        public string icon;
        //描述
        public string desc;
        public string spriteId;
        public int like;
        public bool isShow;
        //玩家本人
        public bool isPlayer;
        public List<WXTF> wxtf;
    }
    [System.Serializable]
    public class WXTF
    {
        public bool isOpen = true;
        public string id;
        //朋友圈主人
        public string name;
        //朋友圈描述
        public string desc;
        public string replayDesc;
        public bool isPlayer;
    }
    [System.Serializable]
    public class WXFM
    {
        public List<WXFMLine> wxfmList;
        public List<WXFTMLine> wxtfmList;
    }
    [System.Serializable]
    public class WXFMLine
    {
        public string id;
        public bool isSend;
        public List<string> mList;
        public string spriteId;
    }
    [System.Serializable]
    public class WXFTMLine
    {
        public string id;
        public bool isSend;
        public List<string> mList;
    }

}
