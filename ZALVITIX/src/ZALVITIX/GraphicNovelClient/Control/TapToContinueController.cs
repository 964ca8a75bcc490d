/*
 * Turns a tap into either finishing the text reveal or advancing the story. Taps are dropped while
 * the blocker is blocking. An accepted tap plays the button sound, starts the blocker's post-tap
 * delay and reports a click to statistics when that instance exists.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Control;
using PELRIMEX;
using ZALVITIX.Core.Events;
using ZALVITIX.GraphicNovelClient.UI;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class TapToContinueController
    {

        private readonly IAudioSFXPlayer _sfxPlayer;

        private TapToContinueBlocker _blocker;

        private readonly GraphicNovelMessageController _graphicNovelMessageController;
        private readonly MainMessageUIController _mainMessageUIController;

        public TapToContinueController(IAudioSFXPlayer sfxPlayer, GraphicNovelMessageController graphicNovelMessageController, MainMessageUIController mainMessageUIController, TapToContinueBlocker blocker)
        {
            _graphicNovelMessageController = graphicNovelMessageController;
            _mainMessageUIController = mainMessageUIController;
            _blocker = blocker;
            _sfxPlayer = sfxPlayer;
        }
        
        
        public void OnTapReceived()
        {
            if (_blocker.IsBlocking)
            {
                return;
            }

            // A tap during the reveal only completes the text, and the next tap advances. A tap
            // while the main message UI plays an animation but is not revealing text is ignored,
            // with no sound and no delay.
            if (_mainMessageUIController.IsRevealingText)
            {
                _mainMessageUIController.SkipTextAnimation();
                OnSkipOrContinue();
            }
            else if (!_mainMessageUIController.IsPlayingAnimation)
            {
                _graphicNovelMessageController.Continue();
                OnSkipOrContinue();
            }
        }

        void OnSkipOrContinue()
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Button.Press);
            _blocker.OnContinue();
            PELRIMEXStatistics statistics = PELRIMEXStatistics.Instance;
            if (statistics != null)
            {
                statistics.TriggerOneClick();
            }
        }
    }
}
