/*
 * Scales a bar image to a fraction of its container's width and prints the whole percent; a
 * progress of 1 or more clears the bar instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
	public class ProgressBarUI : MonoBehaviour
	{
		[SerializeField]
		private Image _barImage;
		[SerializeField]
		private RectTransform _barContainer;
		[SerializeField]
		private Color _progressbarColor;
		[SerializeField]
		private Text _percentText;

		public void SetProgress(float progress) 
		{
			if (progress >= 1.0f) 
			{
				Reset();
				return;
			}

			_barImage.color = _progressbarColor;
			// Example: a container 400 wide at 0.256 gives a 102.4-wide bar and "25%", since the
			// cast truncates.
			_barImage.rectTransform.sizeDelta = new Vector2(_barContainer.sizeDelta.x * progress, _barContainer.sizeDelta.y);
            int percent = (int)(progress * 100.0f);
            _percentText.text = percent + "%";
		}

		public void Reset() 
		{
			SetProgress(0.01f);
			_barImage.color = Color.clear;
		}
	}
}
