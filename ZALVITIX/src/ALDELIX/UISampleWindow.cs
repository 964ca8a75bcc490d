/*
 * A sample window: one button closes it, and another opens UISamplePopup with three callbacks that
 * each log a different result. It also registers its show and hide animations: scaling from 0 to 1
 * with an elastic ease on open, and from 1 to 0 with a cubic ease on close, each over 0.375
 * seconds.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ALDELIX
{
    public class UISampleWindow : UIWindow
    {
        protected override void InitWindow(object arg = null)
        {
            Button closeBtn = this.GetComponentByPath<Button>("CloseBtn");
            Button popupBtn = this.GetComponentByPath<Button>("PopupBtn");

            if (closeBtn != null)
            {
                closeBtn.onClick.AddListener(OnCloseBtn);
            }

            if (popupBtn != null)
            {
                popupBtn.onClick.AddListener(OpenPopup);
            }

            // The animations are added in InitWindow, so they are in the lists before any open or
            // close that runs after init.
            OpenAnimation.Add(new ScaleInOutAnimation(UIRectTransform, 0, 1, Ease.OutElastic, 0.375f));
            CloseAnimation.Add(new ScaleInOutAnimation(UIRectTransform, 1, 0, Ease.OutCubic, 0.375f));
        }

        private void OpenPopup()
        {
            // The three lambdas are the popup's result callbacks in argument order; each only logs
            // which one fired.
            UIController.Instance.OpenPopup<UISamplePopup>(PrefabPath.UI_Sample_Popup, () =>
            {
                DebugUtil.Debug("Popup返回 -> 确认");
            }, () =>
            {
                DebugUtil.Debug("Popup返回 -> 拒绝");
            }, () =>
            {
                DebugUtil.Debug("Popup返回 -> 取消");
            });
        }

        private void OnCloseBtn()
        {
            UIController.Instance.CloseCurrentWindow();
        }
    }
}
