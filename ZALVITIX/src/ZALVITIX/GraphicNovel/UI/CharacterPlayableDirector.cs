/*
 * Plays a character's enter or exit timeline on one of two PlayableDirectors. Each play call takes
 * the player or non-player asset from the CharacterPlayableData held by AnimationSettingsManager.
 * It binds the character, face and emotion UI objects to the asset's outputs by stream name and
 * starts the director. A coroutine then keeps IsPlayingAnimation set for the timeline's duration
 * and calls onFinish.
 */
using System;
using System.Collections;
using ZALVITIX.Core;
using UnityEngine;
using UnityEngine.Playables;

namespace ZALVITIX.GraphicNovel.UI
{
	public class CharacterPlayableDirector : MonoBehaviour
	{
        [SerializeField, Header("Directors")]
        private PlayableDirector _transitionInDirector;
        [SerializeField] private PlayableDirector _transitionOutDirector;

		/// <summary>
		/// Shared by both directors, so whichever coroutine finishes first clears it, even if the
		/// other timeline is still playing.
		/// </summary>
		private bool _isPlayingAnimation;
		public bool IsPlayingAnimation { get { return _isPlayingAnimation; } }

        private CharacterPlayableData _characterPlayableData;


		// TRANSITION METHODS

        public void PlayTransitionIn(bool isPlayer, GameObject character, GameObject faceAsset, GameObject emotionUi, Action onFinish = null)
        {
            _transitionInDirector.playableAsset = AnimationSettingsManager.CharacterPlayableData.GetTransitionIn(isPlayer);
			
			// With a missing asset only an error is logged: nothing plays and onFinish is never
			// called.
			if (_transitionInDirector.playableAsset != null)
			{
				SetBindings(_transitionInDirector, character, faceAsset, emotionUi);

				_transitionInDirector.Play();
                // Completion is judged by waiting for the timeline's duration, not by the director
                // reporting that it stopped.
                StartCoroutine(Coroutine_inAnimation(_transitionInDirector, onFinish));
			}

			else
				Debug.LogError("CharacterPlayableDirector: Transition IN playable for character " + character.name + " missing !", this);
        }

        public void PlayTransitionOut(bool isPlayer, GameObject character, GameObject faceAsset, GameObject emotionUi, Action onFinish = null)
        {
            _transitionOutDirector.playableAsset = AnimationSettingsManager.CharacterPlayableData.GetTransitionOut(isPlayer);
			
			if (_transitionOutDirector.playableAsset != null)
			{
				SetBindings(_transitionOutDirector, character, faceAsset, emotionUi);

				_transitionOutDirector.Play();
                StartCoroutine(Coroutine_inAnimation(_transitionOutDirector, onFinish));
			}

			else
				Debug.LogError("CharacterPlayableDirector: Transition OUT playable for character " + character.name + " missing !", this);
        }


		// COROUTINE

		private void SetBindings(PlayableDirector director, GameObject character, GameObject faceAsset, GameObject emotionUi)
		{
			// character must not be null; faceAsset and emotionUi are optional and get an Animator
			// only when they are given.
			character.GetOrAddComponent<Animator>(); 	// The animation track will fill this animator for a camera animation

            if (emotionUi != null)
                emotionUi.GetOrAddComponent<Animator>(); // The animation track will fill this animator for an emotion changer
            if (faceAsset != null)
			    faceAsset.GetOrAddComponent<Animator>();	// The animation track will fill this animator for a face animation

			// Each output whose stream name matches one of the three configured names is bound to
			// the matching object; outputs with other names are left as they are.
			foreach (var playableBinding in director.playableAsset.outputs)
			{
                if (playableBinding.streamName == AnimationSettingsManager.CharacterPlayableData.CharacterStreamName)
                    director.SetGenericBinding(playableBinding.sourceObject, character);

                if (playableBinding.streamName == AnimationSettingsManager.CharacterPlayableData.FaceAssetStreamName)
                    director.SetGenericBinding(playableBinding.sourceObject, faceAsset);

                if (playableBinding.streamName == AnimationSettingsManager.CharacterPlayableData.EmotionUiStreamName)
                    director.SetGenericBinding(playableBinding.sourceObject, emotionUi);
			}
		}

        private IEnumerator Coroutine_inAnimation(PlayableDirector director, Action onFinish = null)
        {
            _isPlayingAnimation = true;

            // WaitForSeconds counts scaled game time, so a time scale of 0 keeps the flag set and
            // delays onFinish.
            yield return new WaitForSeconds((float)director.duration);

            _isPlayingAnimation = false;

            if (onFinish != null)
                onFinish();
        }
    }
}
