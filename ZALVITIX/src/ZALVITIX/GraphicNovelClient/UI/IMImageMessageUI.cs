/*
 * Shows an image message at its native pixel size, then shrinks the view so its longer side is at
 * most 600 while keeping the aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Messages;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class IMImageMessageUI : IMBaseMessageUI
    {
        [SerializeField]
        Image img;

        public override void Init(BaseMessage message)
        {
            MessengerImageMessage m = message as MessengerImageMessage;
            img.sprite = m.Image;
            // SetNativeSize sizes the rect to the sprite, so the width and height read next come
            // from the sprite.
            img.SetNativeSize();
            var rect = this.GetComponent<RectTransform>();
            var width = rect.rect.width;
            var height = rect.rect.height;
            var max=600f;
            // A square image larger than 600 takes the first branch and is capped at 600x600.
            if (width>=height && width>max)
            {
                rect.sizeDelta = new Vector2(max,max*height/width);
            }
            else if (height>width && height>max)
            {
                rect.sizeDelta = new Vector2(max*width/height,max);
            }
         
        }
    }
}
