/*
 * Shows one image message at a time in one of two reusable views, a regular one and a full-image
 * one, both made once in Awake. It plays timeline transitions and raises Confirmed when a view's
 * confirm button is clicked. _currMessageUI records the visible view, and the transition binding
 * reads it. On confirm the code checks whether a Confirmed listener showed the next picture, so
 * that the new picture is not hidden at once.
 */
using System;

using ZALVITIX.Core.Messages;
using ZALVITIX.Core.UI;

using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;

namespace ZALVITIX.GraphicNovelClient.UI
{
	public class ImageMessageUIController : MonoBehaviour, IImageMessageController
	{
		[SerializeField] private Transform _imageMessageParentTransform;
		[SerializeField] private CanvasGroup _mainCanvasGroup;

		[Header("Directors")]
		[SerializeField] private PlayableDirector _transitionInDirector;
		[SerializeField] private PlayableDirector _transitionOutDirector;

		private ImageMessageUI _prefabImageMessage;
		private ImageMessageUI _prefabFullImageMessage;

		private IImageMessageUI _imageMessage;
		private IImageMessageUI _fullImageMessage;
		private IImageMessageUI _currMessageUI;

		public event Action Confirmed;

		private void Awake()
		{
			_prefabImageMessage = PrefabManager.GetPrefab<ImageMessageUI>("MessageImage");
			_prefabFullImageMessage = PrefabManager.GetPrefab<ImageMessageUI>("MessageFullImage");

			// Both views share one parent and one confirm handler, so OnClickConfirmButton must
			// find the clicked view through _currMessageUI.
			_imageMessage = ImageMessageUI.Create(_prefabImageMessage, _imageMessageParentTransform);
			_fullImageMessage = ImageMessageUI.Create(_prefabFullImageMessage, _imageMessageParentTransform);
			_imageMessage.ConfirmButtonClicked += OnClickConfirmButton;
			_fullImageMessage.ConfirmButtonClicked += OnClickConfirmButton;

			UiUtils.DisableCanvasGroup(_mainCanvasGroup);
		}

		/// <summary>
		/// The other view is hidden so only one shows. _currMessageUI must be set before
		/// PlayTransitionAni, because the binding uses it.
		/// </summary>
		public void ShowImageMessage(ImageMessage message)
		{
			_mainCanvasGroup.blocksRaycasts = true;
			_fullImageMessage.Hide();
			_imageMessage.ShowImageMessage(message);
			_currMessageUI = _imageMessage;

			PlayTransitionAni(_transitionInDirector);
		}

		public void ShowFullImageMessage(GraphicNovel.Messages.FullImageMessage message)
		{
			_mainCanvasGroup.blocksRaycasts = true;
			_imageMessage.Hide();
			_fullImageMessage.ShowFullImageMessage(message);
			_currMessageUI = _fullImageMessage;

			PlayTransitionAni(_transitionInDirector);
		}

		/// <summary>
		/// Binds the current view to the "MessageImage" track. Without a director asset, the canvas
		/// group is enabled at once.
		/// </summary>
		private void PlayTransitionAni(PlayableDirector _director)
        {
            if (_director != null && _director.playableAsset != null)
            {
                foreach (PlayableBinding output in _director.playableAsset.outputs)
                {
                    
                    if (output.streamName == "MessageImage")
                    {
                        _director.SetGenericBinding(output.sourceObject, _currMessageUI.GameObject);
                    }
                }

                _director.Play();

                StartCoroutine(Coroutine_inAnimation(_director));
            }
            else
            {
                UiUtils.EnableCanvasGroup(_mainCanvasGroup);
            }
        }

		/// <summary>
		/// Plays the out-transition only; it does not disable the canvas group or hide the view.
		/// </summary>
		private void Hide()
        {
            PlayTransitionAni(_transitionOutDirector);
        }

		/// <summary>
		/// Hides both views and the group at once, with no transition.
		/// </summary>
		public void Reset()
		{
			UiUtils.DisableCanvasGroup(_mainCanvasGroup);
			_imageMessage.Hide();
			_fullImageMessage.Hide();
		}

		private void OnClickConfirmButton()
		{
			var confirmedMessageUI = _currMessageUI;
			// Listeners are told about the confirmation before the out transition starts. The
			// views are reused, so a picture shown by the confirmation is told by _currMessageUI
			// being set again.
			_currMessageUI = null;
			if (Confirmed != null)
			{
				Confirmed();
			}
			bool showedNext = _currMessageUI != null;
			// When nothing new was shown, the confirmed view becomes current again, so the
			// out-transition binds it.
			_currMessageUI = _currMessageUI ?? confirmedMessageUI;

			// Without an out transition the confirmed message is hidden at once, unless the
			// confirmation showed the next picture.
			if (_transitionOutDirector == null || _transitionOutDirector.playableAsset == null)
			{
				if (!showedNext) Reset();
				return;
			}
			Hide();
		}

		/// <summary>
		/// Only waits for the director's duration; no caller here passes onFinish.
		/// </summary>
		private System.Collections.IEnumerator Coroutine_inAnimation(PlayableDirector director, Action onFinish = null)
		{
			yield return new WaitForSeconds((float)director.duration);

			if (onFinish != null)
			{
				onFinish();
			}
		}
	}
}
