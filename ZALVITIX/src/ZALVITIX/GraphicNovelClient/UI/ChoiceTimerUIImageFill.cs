/*
 * Shows a countdown by filling every listed Image with the inverse of the timer value;
 * ExecuteInEditMode with OnValidate makes inspector edits of the value show at once.
 */
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    [ExecuteInEditMode]
    public class ChoiceTimerUIImageFill : MonoBehaviour, IChoiceTimerUI
    {
        [SerializeField]
        private Image[] _timerImages = null;

        [SerializeField, Range(0f, 1f)]
        private float _timerValue = 1f;
        
        #region Unity

        protected void OnValidate()
        {
            SetTimerValue(_timerValue);
        }

        #endregion

        public void SetTimerValue(float value)
        {        
            _timerValue = value;

            if (_timerImages != null && _timerImages.Length > 0)
            {                
                foreach (var timerImage in _timerImages)
                {
                    // Fill is 1 minus the value: a value of 1, as set by ResetTimer, leaves the
                    // images empty, and 0.25 fills them to 0.75.
                    timerImage.fillAmount = 1f - _timerValue;
                }
            }
        }

        public void ResetTimer()
        {
            SetTimerValue(1f);
        }
    }
}
