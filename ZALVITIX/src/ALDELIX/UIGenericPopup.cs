/*
 * Configures a reusable dialog that shows either a single Confirm button or a Yes/No pair. Callers
 * set the title, content, button labels and actions. The Yes and No actions are stored in the base
 * popup's RefuseAction and CancelAction. InitPopup adds scale-in and scale-out animations and
 * wires the three buttons to OnConfirm, OnRefuse and OnCancel. Setting PopupMode switches which
 * buttons are active.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ALDELIX
{
    public class UIGenericPopup : UIPopup
    {
        [SerializeField]
        private Text textTitle;

        [SerializeField]
        private Text textContent;

        [SerializeField]
        private Button confirmBtn;

        [SerializeField]
        private Button yesBtn;

        [SerializeField]
        private Button noBtn;

        private Text textConfirm;
        private Text textYes;
        private Text textNo;

        /// <summary>
        /// Each label Text is found by hierarchy path on first access and cached; while the cached
        /// value is null, every access looks it up again.
        /// </summary>
        private Text TextConfirm
        {
            get
            {
                if (textConfirm == null)
                {
                    textConfirm = this.GetComponentByPath<Text>("Background1/ButtonList/Confirm/Text");
                }
                return textConfirm;
            }
        }

        private Text TextYes
        {
            get
            {
                if (textYes == null)
                {
                    textYes = this.GetComponentByPath<Text>("Background1/ButtonList/Yes/Text");
                }
                return textYes;
            }
        }


        private Text TextNo
        {
            get
            {
                if (textNo == null)
                {
                    textNo = this.GetComponentByPath<Text>("Background1/ButtonList/No/Text");
                }
                return textNo;
            }
        }

        public enum Mode
        {
            Confirm,
            YesOrNo
        }
        private Mode popupMode;
        /// <summary>
        /// Buttons are refreshed only when the mode actually changes. popupMode starts as Confirm,
        /// the first enum value, so assigning Confirm to a fresh popup leaves the buttons as they
        /// are in the scene.
        /// </summary>
        public Mode PopupMode
        {
            set
            {
                if (popupMode != value)
                {
                    popupMode = value;
                    UpdateButtons();
                }
            }
            get
            {
                return popupMode;
            }
        }

        /// <summary>
        /// 修改Confirm Button text
        /// </summary>
        /// <param name="text"></param>
        public void SetConfirmButtonText(string text)
        {
            // Null or empty text is ignored and the current label is kept; a label that cannot be
            // found is skipped.
            if (!string.IsNullOrEmpty(text) && TextConfirm != null)
            {
                TextConfirm.text = text;
            }
        }

        /// <summary>
        /// 修改Yes Button text
        /// </summary>
        /// <param name="text"></param>
        public void SetYesButtonText(string text)
        {
            if (!string.IsNullOrEmpty(text) && TextYes != null)
            {
                TextYes.text = text;
            }
        }
        /// <summary>
        /// 修改No Button text
        /// </summary>
        /// <param name="text"></param>
        public void SetNoButtonText(string text)
        {
            if (!string.IsNullOrEmpty(text) && TextNo != null)
            {
                TextNo.text = text;
            }
        }


        /// <summary>
        /// 修改Confirm按钮的功能
        /// </summary>
        /// <param name="action"></param>
        public void SetConfirmButtonAction(UnityAction action)
        {
            ConfirmAction = action;
        }
        /// <summary>
        /// 修改Yes按钮的功能
        /// </summary>
        /// <param name="action"></param>
        public void SetYesButtonAction(UnityAction action)
        {
            // The Yes action is stored as RefuseAction and the No action as CancelAction;
            // InitPopup connects yesBtn to OnRefuse and noBtn to OnCancel to match.
            RefuseAction = action;
        }
        /// <summary>
        /// 修改No按钮的功能
        /// </summary>
        /// <param name="action"></param>
        public void SetNoButtonAction(UnityAction action)
        {
            CancelAction = action;
        }


        /// <summary>
        /// 设置弹出框title和content
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        public void SetTitleAndContent(string title, string content)
        {
            // Unlike the button label setters, this writes null or empty strings as given.
            if (textTitle != null)
            {
                textTitle.text = title;
            }
            if (textContent != null)
            {
                textContent.text = content;
            }
        }

        protected override void InitPopup()
        {
            // Opening scales the popup's RectTransform from 0 to 1 and closing scales it from 1 to
            // 0, both with linear easing.
            OpenAnimation.Add(new ScaleInOutAnimation(UIRectTransform, 0.0f, 1.0f, Ease.Linear, 0.2f));
            CloseAnimation.Add(new ScaleInOutAnimation(UIRectTransform, 1.0f, 0.0f, Ease.Linear, 0.2f));

            // Unassigned serialized buttons are skipped here. UpdateButtons uses all three without
            // checks, so a popup that changes mode needs all of them assigned.
            if (confirmBtn != null)
            {
                confirmBtn.onClick.AddListener(OnConfirm);
            }

            if (yesBtn != null)
            {
                yesBtn.onClick.AddListener(OnRefuse);
            }

            if (noBtn != null)
            {
                noBtn.onClick.AddListener(OnCancel);
            }
        }

        private void UpdateButtons()
        {
            // Confirm mode shows only confirmBtn; YesOrNo hides it and shows yesBtn and noBtn.
            if (popupMode == Mode.Confirm)
            {
                confirmBtn.gameObject.SetActive(true);
                yesBtn.gameObject.SetActive(false);
                noBtn.gameObject.SetActive(false);
            }
            else if (popupMode == Mode.YesOrNo)
            {
                confirmBtn.gameObject.SetActive(false);
                yesBtn.gameObject.SetActive(true);
                noBtn.gameObject.SetActive(true);
            }
        }
    }
}
