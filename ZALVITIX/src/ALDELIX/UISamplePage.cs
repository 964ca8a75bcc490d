/*
 * A sample page that fades its CanvasGroup in and out over 0.375 s and has two buttons: one closes
 * the page and the other opens the sample window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX 
{
    public class UISamplePage : UIPage
    {
        public UISamplePage() { 
        
        }
        protected override void InitPage(object args = null)
        {
            // GetOrAddComponent makes sure a CanvasGroup exists for the fades to drive. Alpha goes
            // from 0 to 1 on open and from 1 to 0 on close.
            CanvasGroup group = this.GetOrAddComponent<CanvasGroup>();
            UIAnimation openAnim = new FadeInOutAnimation(group, 0, 1, 0.375f);
            UIAnimation closeAnim = new FadeInOutAnimation(group, 1, 0, 0.375f);
            OpenAnimation.Add(openAnim);
            CloseAnimation.Add(closeAnim);
            InitBtn();
        }

        private void InitBtn() 
        {
            Button closeBtn = this.GetComponentByPath<Button>("ButtonList/ClosePage");
            Button openBtn = this.GetComponentByPath<Button>("ButtonList/OpenWindow");
            // Both buttons are optional; if a path is missing, that action is simply left unwired.
            if (closeBtn != null)
            {
                closeBtn.onClick.AddListener(ClosePage);
            }
            if (openBtn != null) 
            {
                openBtn.onClick.AddListener(OnOpenWin);
            }
        }
        
        private void OnOpenWin()
        {
            UIController.Instance.OpenWindow<UISampleWindow>(PrefabPath.UI_Sample_Window);
        }
    }
}
