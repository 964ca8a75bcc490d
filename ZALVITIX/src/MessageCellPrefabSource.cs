/*
 * Prefab source for message cells holding two prefab names; returning an object is handed straight
 * to the base LoopScrollPrefabSource.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageCellPrefabSource : LoopScrollPrefabSource
{
    public string myTextMessagePrefab;
    public string contactTextMessagePrefab;
    string GetPrefabName(int itemIdx)
    {
        string assetname = null;
        return assetname;
    }
    GameObject GetObjectInternal()
    {
        return null;
    }

    public override void ReturnObject(Transform go)
    {
        base.ReturnObject(go);
    }
}
