/*
 * Builds one sample WXFJson record on Start, a post with two nested reply entries, and passes it
 * to StreamFile.RecordWXFData.
 */
using UnityEngine;

using System.Collections.Generic;
using ALDELIX;

public class Test : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        WXFDataTest();
    }

    private void WXFDataTest()
    {

        WXFJson wxf = new WXFJson();
        wxf.wxfList = new List<WXF>();
        WXF wx = new WXF();
        wx.name = "王明山";
        wx.desc = "出来逛逛";
        wx.wxtf = new List<WXTF>();
        WXTF w1 = new WXTF();
        // Reply names embed Unity rich-text color tags around both character names.
        w1.name = "<color=#333333ff>李清舟</color>回复<color=#333333ff>王明山</color>:";
        w1.desc = "天气不错";
        wx.wxtf.Add(w1);
        WXTF w2 = new WXTF();
        w2.name = "<color=#333333ff>王明山</color>回复<color=#333333ff>李清舟</color>:";
        w2.desc = "下雨啦！";
        wx.wxtf.Add(w2);
        wxf.wxfList.Add(wx);
        StreamFile.RecordWXFData(wxf);
    }

}
