/*
 * Slides the location camera and the character camera sideways to focus the speaking character.
 * The location camera's offset comes from the location controller's zone size and safe-frame
 * percentage, and the character camera's offset is a serialized value. Start places both cameras
 * on the negative side. FocusCharacter animates them with coroutines to the negative side for the
 * player or to the positive side for anyone else, stopping any move still running. ResetState
 * snaps both cameras back to the saved defaults.
 */
using UnityEngine;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Utils;
using AnimationCoroutines = ZALVITIX.GraphicNovel.Utils.AnimationCoroutines;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class StageController : MonoBehaviour, ICharacterFocuser
    {
        [Header("Location")]
        [SerializeField]
        private LocationController _locationController;
        
        [Header("Characters")]
        [SerializeField]
        private GameObject _characterCameraGameObject;

        private Vector3 _locationDefaultPosition;
        private Vector3 _characterDefaultPosition;

        private GameObject _locationCameraGameObject;
        private float _locationOffset;

        private Coroutine _locationCameraCoroutine;
        private Coroutine _characterCameraCoroutine;
        
        [Header("Animation Settings")]
        [SerializeField]
        private float _locationTransitionDuration = 1.0f;
        
        [SerializeField]
        private AnimationCoroutines.EasingFunction _animationTween = AnimationCoroutines.EasingFunction.EaseOut;

        [SerializeField]
        private float _characterOffset = 1.0f; // in units
        
        
        public void Start()
        {
            SetDefaultState();
        }


        
        public void FocusCharacter(IGraphicNovelCharacter character)
        {
            StopTransitionCoroutines();
            // Example: ZoneSize 10 and SafeFramePercent 20 give 10 * 0.2 = 2. The value is
            // recomputed on each call, so changes in the location controller are picked up.
            _locationOffset = _locationController.ZoneSize * (_locationController.SafeFramePercent / 100f);

            // For the player, the location camera moves to x = -2 and the character camera to x =
            // -1 with the default offset of 1; for anyone else they move to +2 and +1. Only x
            // changes; y and z stay where the cameras are.
            if (character.IsPlayer)
            {
                _locationCameraCoroutine = StartTransitionCoroutine(GetLocationCameraGameObject(), _locationOffset * -1);
                _characterCameraCoroutine = StartTransitionCoroutine(_characterCameraGameObject, _characterOffset * -1);
            }
            else
            {
                _locationCameraCoroutine = StartTransitionCoroutine(GetLocationCameraGameObject(), _locationOffset);
                _characterCameraCoroutine = StartTransitionCoroutine(_characterCameraGameObject, _characterOffset);
            }
        }
        
        
        public void ResetState()
        {
            if (_characterCameraGameObject != null)
            {
                // Snaps directly to the defaults, without animation.
                _characterCameraGameObject.transform.position = _characterDefaultPosition;
            }
            if (GetLocationCameraGameObject() != null)
            {
                GetLocationCameraGameObject().transform.position = _locationDefaultPosition;
            }
        }


        private void SetDefaultState()
        {
            _locationOffset = _locationController.ZoneSize * (_locationController.SafeFramePercent / 100f);
            
            // The default x equals the player-side offset, so the cameras start as if the player
            // were focused.
            _locationDefaultPosition = new Vector3(_locationOffset * -1, GetLocationCameraGameObject().transform.position.y, GetLocationCameraGameObject().transform.position.z);
            _characterDefaultPosition = new Vector3(_characterOffset * -1, _characterCameraGameObject.transform.position.y, _characterCameraGameObject.transform.position.z);
                
            ResetState();
        }
        
        
        private Coroutine StartTransitionCoroutine(GameObject go, float offset)
        {
            Vector3 startFrom = go.transform.position;
            Vector3 endAt = new Vector3(offset, go.transform.position.y, go.transform.position.z);
            // Both cameras use _locationTransitionDuration and _animationTween. Each move starts
            // from the current position, so an interrupted move continues from where it stopped.
            return StartCoroutine(AnimationCoroutines.MoveToAsync(go, startFrom, endAt, _locationTransitionDuration, _animationTween));
        }

        
        private void StopTransitionCoroutines()
        {
            // Both earlier moves are stopped so that two coroutines never drive the same camera at
            // once.
            if (_characterCameraCoroutine != null) 
            {
                StopCoroutine(_characterCameraCoroutine);
            }
            
            if (_locationCameraCoroutine != null) 
            {
                StopCoroutine(_locationCameraCoroutine);
            }
        }

        
        private GameObject GetLocationCameraGameObject()
        {
            // Fetched from the location controller on first use and cached. A destroyed Unity
            // object compares equal to null, so in that case it is fetched again.
            if (_locationCameraGameObject == null)
            {
                _locationCameraGameObject = _locationController.LocationCamera;
            }

            return _locationCameraGameObject;
        }
    }
}
