/*
 * Declares premium option UI that can be exposed in the core UI canvas and reset, and reports
 * popup option clicks.
 */
using System;

namespace ZALVITIX.GraphicNovel.UI
{
	public interface IPremiumOptionUI
	{
		void ExposeInCoreUICanvas();
		void ResetCanvas();

		event Action PopupOptionButtonClicked;
	}
}
