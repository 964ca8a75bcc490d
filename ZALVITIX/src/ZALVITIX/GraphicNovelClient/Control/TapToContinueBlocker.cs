/*
 * Tells tap handling when to ignore taps: while the location or character animation plays, and for
 * 320 ms after each accepted tap. OnContinue starts a coroutine that sets a waiting flag and
 * clears it when the delay ends.
 */
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovel.UI;
using System.Collections;
using UnityEngine;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class TapToContinueBlocker
    {

        private readonly LocationController _locationController;
        private readonly CharacterPlayableDirector _characterPlayableDirector;

        private bool _isWaitingForReactivation = false;
        private const float _reactivationDelayMs = 320f;

        
        public TapToContinueBlocker(LocationController locationController, CharacterPlayableDirector characterPlayableDirector)
        {
            _locationController = locationController;
            _characterPlayableDirector = characterPlayableDirector;
        }
        
        public bool IsBlocking
        {
            get { return _locationController.IsPlayingAnimation || _characterPlayableDirector.IsPlayingAnimation || _isWaitingForReactivation; }
        }
        
        public void OnContinue()
        {
            UnityRuntime.StartCoroutine(WaitForReactivationDelay(_reactivationDelayMs));
        }
        
        private IEnumerator WaitForReactivationDelay(float delayMs)
        {
            _isWaitingForReactivation = true;
            // Converts milliseconds to seconds: 320 / 1000 = 0.32 s of WaitForSeconds, which runs
            // on scaled game time.
            yield return new WaitForSeconds(delayMs / 1000);
            _isWaitingForReactivation = false;
        }
        
    }
}
