/*
 * Shows a narration message's text and caps the view's width at MaxWidth once its laid-out width
 * passes it. Init runs right after instantiation, before Start fetches the transform and
 * LayoutElement that Update relies on.
 */
using UnityEngine;
using UnityEngine.UI;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Messages;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class IMNarrativeMessageUI : IMBaseMessageUI
    {
        [SerializeField]
        Text _text;
        
        [SerializeField]
        private float MaxWidth=600f;  
        
        private RectTransform _rect;
        private LayoutElement _layoutElement;

        public override void Init(BaseMessage message)
        {
            MessengerNarrativeMessage m = message as MessengerNarrativeMessage;
            _text.text = m.Text;
            
        }

        void Start()
        {
            _rect = this.transform as RectTransform;
            _layoutElement = this.GetComponent<LayoutElement>();
        }

        void Update()
        {
            if (_rect.sizeDelta.x > MaxWidth)
            {
                // The cap is only ever switched on. With MaxWidth 600, a view measuring 750 gets a
                // preferred width of 600 and keeps it.
                _layoutElement.enabled = true;
                _layoutElement.preferredWidth = MaxWidth;
            }
        }
    }
}
