/*
 * Fills the call-record window with one cell per recorded call from PhoneCallDataManager, then
 * marks every call as seen. The cell prefab comes from Resources when present; otherwise it comes
 * from its asset bundle, and the cells appear once the bundle's callback runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    /// <summary>
    /// 通话记录: one cell per recorded call under "bg/list", showing the caller ("Name") and the
    /// call's lines ("Content"). Opening it marks every call as seen.
    /// </summary>
    public class UIPhoneCallRecordWindow : UIWindow
    {
        protected override void InitWindow(object arg = null)
        {
            Button closeBtn = this.GetComponentByPath<Button>("bg/home");
            if (closeBtn != null)
            {
                closeBtn.onClick.AddListener(OnCloseBtn);
            }

            GameObject cell = Resources.Load<GameObject>(PrefabPath.UI_PhoneCallRecordCell);
            if (cell == null)
            {
                // This callback runs after InitWindow has returned, so the list can be empty for a
                // while.
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_PhoneCallRecordCellAB, (bundle) =>
                {
                    CreateCells(bundle.LoadAsset<GameObject>("UIPhoneCallRecordCell"));
                });
            }
            else
            {
                CreateCells(cell);
            }

            // This also writes phonecall.json, so ShowRed turns false. Cell contents do not depend
            // on IsRead, so marking calls before bundle cells exist changes nothing shown.
            COMSingleton<PhoneCallDataManager>.Instance.MarkAllRead();
        }

        private void CreateCells(GameObject cellPrefab)
        {
            Transform list = this.GetComponentByPath<Transform>("bg/list");
            if (list == null || cellPrefab == null)
            {
                return;
            }
            foreach (KeyValuePair<string, PhoneCallRecord> record in COMSingleton<PhoneCallDataManager>.Instance.Records.DataDict)
            {
                GameObject cell = Instantiate(cellPrefab, list, false);
                // Cells follow the dictionary's enumeration order and are named by call id.
                cell.name = record.Key;
                Text name = cell.GetComponentByPath<Text>("Name");
                if (name != null)
                {
                    name.text = record.Value.CharacterName;
                }
                Text content = cell.GetComponentByPath<Text>("Content");
                if (content != null)
                {
                    // For example, lines "A：hi" and "B：bye" show as two text rows.
                    content.text = string.Join("\n", record.Value.Lines.ToArray());
                }
            }
        }

        private void OnCloseBtn()
        {
            // This closes whichever window is on top, which is this one unless another window
            // opened over it.
            UIController.Instance.CloseCurrentWindow();
        }
    }
}
