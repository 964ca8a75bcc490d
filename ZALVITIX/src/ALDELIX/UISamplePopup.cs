/*
 * A sample popup that scales its RectTransform linearly from 0 to 1 on open and back to 0 on
 * close, over 0.2 s. It wires its confirm, refuse and cancel buttons to OnConfirm, OnRefuse and
 * OnCancel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ALDELIX 
{
    public class UISamplePopup : UIPopup
    {
        public UISamplePopup() { 
        
        }
        protected override void InitPopup() 
        {
            OpenAnimation.Add(new ScaleInOutAnimation(UIRectTransform, 0, 1, Ease.Linear, 0.2f));
            CloseAnimation.Add(new ScaleInOutAnimation(UIRectTransform, 1, 0, Ease.Linear, 0.2f));
            Button confirmbtn = this.GetComponentByPath<Button>("ButtonList/Confirm");
            Button refusebtn = this.GetComponentByPath<Button>("ButtonList/Refuse");
            // The cancel button is found under the path spelled "Cancle", so the child in the
            // prefab must have that exact name.
            Button cancelbtn = this.GetComponentByPath<Button>("ButtonList/Cancle");
            // Each button is optional and is wired only if it is found.
            if (confirmbtn != null)
            {
                confirmbtn.onClick.AddListener(OnConfirm);
            }
            if (refusebtn != null)
            {
                refusebtn.onClick.AddListener(OnRefuse);
            }
            if (cancelbtn != null)
            {
                cancelbtn.onClick.AddListener(OnCancel);
            }

        }

    }
}
