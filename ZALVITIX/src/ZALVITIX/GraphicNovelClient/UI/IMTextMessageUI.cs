/*
 * Shows a dialogue message's text and, once its laid-out width exceeds MaxWidth, enables a
 * LayoutElement whose preferred width is pinned to MaxWidth.
 */
using UnityEngine;
using UnityEngine.UI;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Messages;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class IMTextMessageUI : IMBaseMessageUI
    {
        [SerializeField]
        Text _text;
        
        [SerializeField]
        private float MaxWidth=600f;  
        
        private RectTransform _rect;
        private LayoutElement _layoutElement;

        public override void Init(BaseMessage message)
        {
            MessengerDialogueMessage m = message as MessengerDialogueMessage;
            _text.text = m.Text;
            
        }

        void Start()
        {
            _rect = this.transform as RectTransform;
            _layoutElement = this.GetComponent<LayoutElement>();
        }

        void Update()
        {
            // This is checked every frame because the width is only known after layout, and widths
            // at or below MaxWidth leave the LayoutElement as it was.
            if (_rect.sizeDelta.x > MaxWidth)
            {
                _layoutElement.enabled = true;
                _layoutElement.preferredWidth = MaxWidth;
            }
        }
    }
}
