/*
 * Keeps two JSON stores in the local archive. wxf.json holds a list of posts (WXF), each with
 * replies (WXTF), plus the counters iSend and iReplay for player items still waiting to be sent.
 * wxfm.json holds queued lines (WXFMLine, WXFTMLine) that are marked sent by id. Init builds the
 * paths and ReadData loads both stores; later methods change the in-memory objects. Post and reply
 * changes reach disk only when a caller runs RecordData, while the wxfm methods save at once
 * through RecordWXFMData. Both save paths register the written file with TextInfoManager. Player
 * items start with isOpen false; sending one opens it, moves it within its list and decrements its
 * counter.
 */
using UnityEngine;
using System.Collections.Generic;
using ALDELIX;
using System.IO;

namespace ALDELIX
{
public class WXFManager : COMSingleton<WXFManager>
{
    /// <summary>
    /// Stays null until ReadData runs.
    /// </summary>
    private WXFJson jsonObj;
    private WXFM wxfm;
    private string _jsonFilePath;
    private string _jsonWXFMFilePath;
    private string _textwxfName;
    private string _textwxfmName;
    private string _savePath;
    public WXFManager() { }

    public static WXFManager getInstance()
    {
        return Instance;
    }
    public override void Init()
    {
        base.Init();
        _textwxfName = "wxf.json";
        _textwxfmName = "wxfm.json";
        _savePath = "";
        // _savePath is empty, so both files sit directly under the archive root, and the same
        // empty string is passed to AddTextInfo so the manifest hashes these exact paths.
        _jsonFilePath = CommonData.LocalArchiveDataPath + _savePath + _textwxfName;
        _jsonWXFMFilePath = CommonData.LocalArchiveDataPath + _savePath + _textwxfmName;
        StreamFile.CheckFolders(CommonData.GetBookId() + "/" + CommonData.GetUserId() + "/" + _textwxfName);
        ReadData();
    }

    /// <summary>
    /// Each store is loaded only while its field is null, so a second call does not discard unsaved
    /// changes. A missing file gives an empty post list; WXFM is created without lists, and the Add
    /// methods create those when first needed.
    /// </summary>
    private void ReadData()
    {
        if (jsonObj == null)
        {
            //初始化数据
            jsonObj = new WXFJson();
            jsonObj.wxfList = new List<WXF>();
            if (File.Exists(_jsonFilePath))
            {
                string str = File.ReadAllText(_jsonFilePath);
                //如果str不为空
                if (!string.IsNullOrEmpty(str))
                {
                    jsonObj = FullSerializerAPI.Deserialize(typeof(WXFJson), str) as WXFJson;
                }
            }
        }

        if (wxfm == null)
        {
            wxfm = new WXFM();
            if (File.Exists(_jsonWXFMFilePath))
            {
                string str = File.ReadAllText(_jsonWXFMFilePath);
                //如果str不为空
                if (!string.IsNullOrEmpty(str))
                {
                    wxfm = FullSerializerAPI.Deserialize(typeof(WXFM), str) as WXFM;
                }
            }
        }
    }

    public WXFJson GetWXFJson()
    {
        return jsonObj;
    }
    public List<WXF> GetWXF()
    {
        return jsonObj.wxfList;
    }
    /// <summary>
    /// desc acts as the post key: AddWXFData refuses duplicates, so the first match is the only
    /// one. Returns null when no post matches.
    /// </summary>
    public WXF GetWXFbyDesc(string desc)
    {
        for (int i = 0; i < jsonObj.wxfList.Count; i++)
        {
            WXF wxf = jsonObj.wxfList[i];
            if (wxf.desc.Equals(desc))
            {
                return wxf;
            }
        }
        return null;
    }
    /// <summary>
    /// Unsent player posts in list order, which is newest first because AddWXFData inserts at index
    /// 0.
    /// </summary>
    public List<WXF> GetPlayerWXF()
    {
        List<WXF> list = new List<WXF>();
        for(int i = 0; i < jsonObj.wxfList.Count; i++)
        {
            WXF wxf = jsonObj.wxfList[i];
            if (wxf.isPlayer && !wxf.isOpen)
            {
                list.Add(wxf);
            }
        }
        return list;
    }
    /// <summary>
    /// Matches by reference, marks the post open, decrements iSend and reinserts it at the front.
    /// If the post is not in the list, it is still inserted at index 0 but stays unopened and iSend
    /// is unchanged.
    /// </summary>
    public void SendPlayerWXF(WXF playerWXF)
    {
        for (int i = jsonObj.wxfList.Count - 1; i >= 0; i--)
        {
            WXF wxf = jsonObj.wxfList[i];
            if (wxf == playerWXF)
            {
                playerWXF.isOpen = true;
                jsonObj.wxfList.RemoveAt(i);
                jsonObj.iSend--;
                break;
            }
        }
        jsonObj.wxfList.Insert(0, playerWXF);
    }
    /// <summary>
    /// Opens every non-player reply with an empty replayDesc, i.e. the direct replies, which
    /// AddReplyData kept closed while the player post was unsent.
    /// </summary>
    public void SendPlayerWXFTo(WXF playerWXF)
    {

        if (playerWXF.wxtf != null)
        {
            for (int j = 0; j < playerWXF.wxtf.Count; j++)
            {
                if (playerWXF.wxtf[j].isPlayer == false && string.IsNullOrEmpty(playerWXF.wxtf[j].replayDesc))
                {
                    playerWXF.wxtf[j].isOpen = true;
                }
            }
        }
    }
    /// <summary>
    /// Lists the unsent player replies under the post whose desc matches; that post must exist.
    /// </summary>
    public List<WXTF> GetPlayerWXTFbyDesc(string desc)
    {
        List<WXTF> list = new List<WXTF>();
        WXF wxf = GetWXFbyDesc(desc);
        if (wxf.wxtf != null)
        {
            for (int i = 0; i < wxf.wxtf.Count; i++)
            {
                if (wxf.wxtf[i].isPlayer && !wxf.wxtf[i].isOpen)
                {
                    list.Add(wxf.wxtf[i]);
                }
            }
        }
        return list;
    }
    /// <summary>
    /// The reply is marked open even if it is not found. When found, it moves to the end and
    /// iReplay drops by one; for example [A, P, B] with P sent becomes [A, B, P].
    /// </summary>
    public void SetPlayerWXTF(WXF tgwxf, WXTF playerWxtf)
    {
        playerWxtf.isOpen = true;
        if (tgwxf.wxtf != null)
        {
            int index = -1;
            for (int i = tgwxf.wxtf.Count - 1; i >= 0; i--)
            {
                if (tgwxf.wxtf[i] == playerWxtf)
                {
                    index = i;
                    tgwxf.wxtf.RemoveAt(i);
                    jsonObj.iReplay--;
                    break;
                }
            }
            if (index != -1)
            {
                tgwxf.wxtf.Add(playerWxtf);
            }
        }
    }

    /// <summary>
    /// Acts only if the reply belongs to this post, then opens the replies that answer it.
    /// </summary>
    public void UpdatePlayerWXTF(WXF tgwxf, WXTF playerWxtf)
    {
        if (tgwxf.wxtf != null)
        {
            int index = -1;
            for (int i = 0; i < tgwxf.wxtf.Count; i++)
            {
                if (tgwxf.wxtf[i] == playerWxtf)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                UpdatePlayerWXTFTo(tgwxf, playerWxtf);
            }
        }
    }

    /// <summary>
    /// Opens the first unopened reply whose replayDesc equals playerWxtf.desc, moves it to the end,
    /// then rescans from the start; it stops once no unopened match is left. Example: [P, X, Y]
    /// with X and Y answering P becomes [P, Y, X] and then [P, X, Y]. Only direct answers to
    /// playerWxtf are opened.
    /// </summary>
    private void UpdatePlayerWXTFTo(WXF tgwxf, WXTF playerWxtf)
    {
        if (tgwxf.wxtf != null)
        {
            bool isOpen = false;
            for (int i = 0; i < tgwxf.wxtf.Count; i++)
            {
                if (tgwxf.wxtf[i] == playerWxtf)
                {
                    continue;
                }
                WXTF wxtf = tgwxf.wxtf[i];
                if (wxtf.replayDesc == playerWxtf.desc && wxtf.isOpen == false)
                {
                    wxtf.isOpen = true;
                    tgwxf.wxtf.RemoveAt(i);
                    tgwxf.wxtf.Add(wxtf);
                    isOpen = true;
                    break;
                }
            }
            if (isOpen)
            {
                UpdatePlayerWXTFTo(tgwxf, playerWxtf);
            }
        }
    }

    private bool CheckWXF(string desc)
    {
        for (int i = 0; i < jsonObj.wxfList.Count; i++)
        {
            WXF wxf = jsonObj.wxfList[i];
            if (wxf.desc.Equals(desc))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns false and changes nothing when desc is already used. A new post goes to the front
    /// with its name wrapped in a colour rich-text tag; player posts also raise iSend.
    /// </summary>
    public bool AddWXFData(bool isplayer, string name, string desc, string id, string spriteId)
    {
        if (CheckWXF(desc))
        {
            return false;
        }
        WXF wxf = new WXF();
        wxf.id = id;
        if (isplayer)
        {
            jsonObj.iSend++;
        }

        wxf.name = "<color=#333333FF>" + name + "</color>";
        wxf.desc = desc;
        wxf.spriteId = spriteId;
        wxf.isPlayer = isplayer;
        if (isplayer)
        {
            wxf.isOpen = false;
        }
        jsonObj.wxfList.Insert(0, wxf);
        return true;
    }
    /// <summary>
    /// Writes wxf.json and then registers it with TextInfoManager, which uploads it only if its
    /// hash changed.
    /// </summary>
    public void RecordData(WXFJson json = null)
    {
        if (json == null)
        {
            json = jsonObj;
        }
        string str = FullSerializerAPI.Serialize(typeof(WXFJson), json, false, true);
        File.WriteAllText(_jsonFilePath, str);
        TextInfoManager.getInstance().AddTextInfo(_textwxfName, _savePath);
    }

    /// <summary>
    /// The reply is dropped silently when no post has desc toDesc or a reply with the same id
    /// exists. isOpen is forced false for player replies, for replies answering another reply, and
    /// for any reply under an unsent player post.
    /// </summary>
    public void AddReplyData(bool isplayer, string replayDesc, string name,string toName, string desc,string toDesc, string id)
    {
        WXF wxf=GetWXFbyDesc(toDesc);
        if (wxf == null)
        {
            return;
        }
        if (wxf.wxtf == null)
        {
            wxf.wxtf = new List<WXTF>();
        }
        else {
            for (int i = 0; i < wxf.wxtf.Count; i++)
            {
                if (wxf.wxtf[i].id.Equals(id))
                {
                    return;
                }
            }
        }

        WXTF wxtf = new WXTF();
        wxtf.id = id;
        if (isplayer)
        {
            jsonObj.iReplay++;
        }
        // Display name has the form "<name>回复<toName>:", with each name wrapped in a colour tag.
        wxtf.name = "<color=#333333ff>" + name + "</color>回复<color=#333333ff>" + toName + "</color>:";
        wxtf.desc = desc;
        wxtf.isPlayer = isplayer;
        wxtf.replayDesc = replayDesc;
        if (isplayer || !string.IsNullOrEmpty(replayDesc))
        {
            wxtf.isOpen = false;
        }
        if (wxf.isPlayer && !wxf.isOpen)
        {
            wxtf.isOpen = false;
        }
        wxf.wxtf.Add(wxtf);
    }


    /// <summary>
    /// True when at least one post exists.
    /// </summary>
    public bool GetOpen()
    {
        if (jsonObj != null && jsonObj.wxfList.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True while any player post or reply is still unsent.
    /// </summary>
    public bool ShowRed()
    {
        if (jsonObj != null)
        {
            if (jsonObj.iSend > 0  || jsonObj.iReplay>0)
            {
                return true;
            }
        }
        return false;
    }


    public WXFM GetWXFM()
    {
        return wxfm;
    }

    /// <summary>
    /// First unsent line in list order, or null when every line is sent.
    /// </summary>
    public WXFMLine GetWXFMLineAble()
    {
        for (int i = 0; i < wxfm.wxfmList.Count; i++)
        {
            if (!wxfm.wxfmList[i].isSend)
            {
                return wxfm.wxfmList[i];
            }
        }
        return null;
    }

    public List<WXFTMLine> GetWXFTMList()
    {
        return wxfm.wxtfmList;
    }

    public WXFTMLine GetWXFTMLineAble()
    {
        for (int i = 0; i < wxfm.wxtfmList.Count; i++)
        {
            if (!wxfm.wxtfmList[i].isSend)
            {
                return wxfm.wxtfmList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Text containing "Tip" and repeated ids are ignored. Otherwise the text is split on '&amp;',
    /// so "a&amp;b&amp;c" gives mList ["a","b","c"], and the store is saved at once.
    /// </summary>
    public void AddWXFMData(string str, string id,string spriteId)
    {
        if (str.IndexOf("Tip") != -1)
        {
            return;
        }
        if (wxfm.wxfmList == null)
        {
            wxfm.wxfmList = new List<WXFMLine>();
        }
        for (int i = 0; i < wxfm.wxfmList.Count; i++)
        {
            if (wxfm.wxfmList[i].id.Equals(id))
            {
                return;
            }
        }
        string[] arr = str.Split('&');
        WXFMLine wxfmline = new WXFMLine();
        wxfmline.id = id;
        if (wxfmline.mList == null)
        {
            wxfmline.mList = new List<string>();
        }
        for (int i = 0; i < arr.Length; i++)
        {
            wxfmline.mList.Add(arr[i]);
        }
        wxfmline.spriteId = spriteId;

        wxfm.wxfmList.Add(wxfmline);
        RecordWXFMData();
    }

    /// <summary>
    /// Same rules as AddWXFMData for reply lines, without a spriteId.
    /// </summary>
    public void AddWXTFMData(string str, string id)
    {
        if (str.IndexOf("Tip") != -1)
        {
            return;
        }
        if (wxfm.wxtfmList == null)
        {
            wxfm.wxtfmList = new List<WXFTMLine>();
        }
        for (int i = 0; i < wxfm.wxtfmList.Count; i++)
        {
            if (wxfm.wxtfmList[i].id.Equals(id))
            {
                return;
            }
        }
        string[] arr = str.Split('&');
        WXFTMLine wxfmline = new WXFTMLine();
        wxfmline.id = id;
        if (wxfmline.mList == null)
        {
            wxfmline.mList = new List<string>();
        }
        for (int i = 0; i < arr.Length; i++)
        {
            wxfmline.mList.Add(arr[i]);
        }

        wxfm.wxtfmList.Add(wxfmline);
        RecordWXFMData();
    }

    /// <summary>
    /// Serialises the given WXFM, or the live one when none is passed, then registers wxfm.json
    /// with TextInfoManager.
    /// </summary>
    public void RecordWXFMData(WXFM json=null)
    {
        if (json == null)
        {
            json = wxfm;
        }
        string str = FullSerializerAPI.Serialize(typeof(WXFM), json, false, true);
        File.WriteAllText(_jsonWXFMFilePath, str);
        TextInfoManager.getInstance().AddTextInfo(_textwxfmName, _savePath);

    }

    /// <summary>
    /// Marks every line with this id as sent, with no early exit, and saves even when nothing
    /// matched.
    /// </summary>
    public void SendWXFMData(string id)
    {
        for (int i = 0; i < wxfm.wxfmList.Count; i++)
        {
            if (wxfm.wxfmList[i].id.Equals(id))
            {
                wxfm.wxfmList[i].isSend = true;
            }
        }
        RecordWXFMData();
    }

    public void SendWXTFMData(string id)
    {
        for (int i = 0; i < wxfm.wxtfmList.Count; i++)
        {
            if (wxfm.wxtfmList[i].id.Equals(id))
            {
                wxfm.wxtfmList[i].isSend = true;
            }
        }
        RecordWXFMData();
    }

}
}
