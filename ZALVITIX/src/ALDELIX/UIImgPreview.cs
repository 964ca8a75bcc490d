/*
 * Shows the Sprite passed in as the window argument in an assigned Image, and closes itself by
 * type when OnClick fires.
 */
using UnityEngine.UI;

namespace ALDELIX
{
    public class UIImgPreview : UIWindow
    {
        public Image image;

        protected override void InitWindow(object arg = null)
        {
            if (image != null)
            {
                // The as cast gives null for a missing or non-Sprite argument, which clears the
                // image.
                image.sprite = arg as UnityEngine.Sprite;
            }
        }

        public void OnClick()
        {
            UIController.Instance.CloseWindowByType<UIImgPreview>();
        }
    }
}
