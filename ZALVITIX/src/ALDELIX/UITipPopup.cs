/*
 * Sets up a tip dialog with the same scale-in and scale-out animations as the generic popup. It
 * connects the Confirm and Cancle buttons under ButtonList to OnConfirm and OnCancel, skipping any
 * button that is not found.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ALDELIX
{
	public class UITipPopup : UIPopup
	{

		protected override void InitPopup()
		{
			OpenAnimation.Add(new ScaleInOutAnimation(UIRectTransform, 0.0f, 1.0f, Ease.Linear, 0.2f));
			CloseAnimation.Add(new ScaleInOutAnimation(UIRectTransform, 1.0f, 0.0f, Ease.Linear, 0.2f));


			Button confirmBtn = this.GetComponentByPath<Button>("ButtonList/Confirm");
			Button cancelBtn = this.GetComponentByPath<Button>("ButtonList/Cancle");
			if (confirmBtn != null)
			{
				confirmBtn.onClick.AddListener(OnConfirm);
			}
			if (cancelBtn != null)
			{
				cancelBtn.onClick.AddListener(OnCancel);
			}
		}

	}
}
