/*
 * Fills one contact row in the chat window's contact list and hooks its toggle to that window.
 * Init sets the name and scale, looks up an icon id for the name, and loads the icon sprite from
 * Resources or, failing that, from an asset bundle. Init also puts the toggle into the window's
 * left toggle group, so switching it on asks the window to build the right-hand panel for this
 * row. ScrollCellReturn undoes the toggle wiring.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class ContactCellCallback : MonoBehaviour
    {
        public Text contactNameText;
        public string contactName;
        public Toggle toggle;
        private UIWechatWindow wechat;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Init(UIWechatWindow we, string wechatname)
        {
            wechat = we;
            contactNameText.text = wechatname;
            transform.localScale = Vector3.one;
            Image iconImage = this.GetComponentByPath<Image>("Image");
            Debug.Log("name===" + wechatname);
            int icon_id = CommonData.GetIconId(wechatname);
            // GetIconId returns -1 when the name has no icon, and the Image then keeps whatever
            // sprite it already had.
            if (icon_id != -1)
            {
                string iconAsset = "Icon/icon" + icon_id;
                Sprite icon_sprite = Resources.Load<Sprite>(iconAsset);
                if (icon_sprite == null)
                {
                    // The bundle path is lowercase-free "Icon/iconN", but the asset inside is
                    // loaded by the bare name "iconN"; the sprite is assigned only when the
                    // callback runs.
                    Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, iconAsset, (bundle) =>
                    {
                        icon_sprite = bundle.LoadAsset<Sprite>("icon" + icon_id);
                        iconImage.sprite = icon_sprite;
                    });
                }
                else
                {
                    iconImage.sprite = icon_sprite;
                }
            }
            toggle.group = we.GetLeftToggleGroup();
            // Clearing listeners first keeps a second Init on the same row from adding a duplicate
            // handler.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener((a) =>
            {
                // Passes the GameObject's name, not the contactName field or the displayed text.
                onChanged(this.name);
            });
        }

        /// <summary>
        /// Reacts only to the toggle turning on; being switched off by the group raises the same
        /// event and is ignored here.
        /// </summary>
        void onChanged(string name)
        {
            if (toggle.isOn)
            {
                wechat.CreateRight(name);
            }
        }

        /// <summary>
        /// Detaches the toggle from the group and drops its handler, so the row no longer drives
        /// the window until Init runs again.
        /// </summary>
        void ScrollCellReturn()
        {
            if (toggle != null)
            {
                toggle.group = null;
                toggle.onValueChanged.RemoveAllListeners();
            }
        }
    }
}
