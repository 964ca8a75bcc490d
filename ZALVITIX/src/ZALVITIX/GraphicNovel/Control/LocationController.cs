/*
 * Owns the scene's current location and the camera used to view it. Awake creates the camera from
 * a prefab and builds one panning helper from the zone size and safe-frame settings, and every
 * location placed here shares it. A location arrives either through StartLocationTransition, which
 * animates from the current location and tracks the running transition, or through SetLocation,
 * which swaps it in at once. Both paths interrupt any transition that is still running.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Utils;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Control
{
    public class LocationController : MonoBehaviour
    {
        public IGraphicNovelLocation CurrentLocation { get; private set; }

        public bool IsPlayingAnimation
        {
            get { return _isPlayingAnimation; }
        }

        public GameObject LocationCamera
        {
            get { return _locationCamera; }
        }

        public float ZoneSize
        {
            get { return _zoneSize; }
        }

        public float SafeFramePercent
        {
            get { return _safeframePercent; }
        }

        #region Unity Lifecycle

        private void Awake()
        {
            // The methods below rely on this running first. The panning helper is built from the
            // serialized values only once, so later edits to _zoneSize or _safeframePercent do not
            // reach it.
            _locationCamera = Instantiate(_locationCameraPrefab, transform);

            _viewportHelper = _locationCamera.GetComponent<ViewportHelper>();
            _panningHelper = new PanningHelper(_viewportHelper, _zoneSize, _safeframePercent);
        }

        #endregion

        public void StartLocationTransition(ILocationTransition transition)
        {
            if (transition == null)
            {
                return;
            }

            if (_currentTransition != null)
            {
                _currentTransition.InterruptTransition();
                _currentTransition = null;
            }

            // Equals(null) also catches an object that reports itself equal to null, as a
            // destroyed Unity object does, so such a location is not used as the start.
            if (CurrentLocation != null && !CurrentLocation.Equals(null))
            {
                transition.StartLocation = CurrentLocation;
            }

            var endLocation = transition.EndLocation as IGraphicNovelLocation;
            if (endLocation == null)
            {
                Debug.LogError(string.Format("{0} requires a {1} with location of type {2}", GetType(), typeof(ILocationTransition), typeof(IGraphicNovelLocation)));
                return;
            }

            // Location container
            _isPlayingAnimation = true;
            endLocation.PanningHelper = _panningHelper;
            endLocation.SetParentTransform(_locationContainer);
            // The transition is recorded before it starts, so a completion that arrives
            // immediately still matches it in OnTransitionFinished and clears the playing flag.
            _currentTransition = transition;
            transition.StartTransitionAsync().Done(() => OnTransitionFinished(transition));
            // CurrentLocation switches to the end location straight away, while the animation may
            // still be running.
            CurrentLocation = endLocation;
        }

        public void SetLocation(IGraphicNovelLocation location)
        {
            if (location == null)
            {
                return;
            }

            if (_currentTransition != null)
            {
                _currentTransition.InterruptTransition();
                _currentTransition = null;
            }

            if (CurrentLocation != null)
            {
                CurrentLocation.Hide();
            }

            CurrentLocation = location;

            // Unlike the transition path, this path marks the location active and registers this
            // controller as a user, and HideCurrentLocation undoes both.
            CurrentLocation.IsActive = true;
            CurrentLocation.UsageTracker.AddUser(this);

            CurrentLocation.PanningHelper = _panningHelper;
            CurrentLocation.SetParentTransform(_locationContainer);
            CurrentLocation.Show();
        }

        public void HideCurrentLocation()
        {
            if (CurrentLocation != null)
            {
                CurrentLocation.Hide();
                CurrentLocation.IsActive = false;
                CurrentLocation.UsageTracker.RemoveUser(this);
            }
        }

        public void Reset()
        {
            // Forgets the location and the transition without hiding, interrupting or
            // unregistering anything.
            CurrentLocation = null;
            _currentTransition = null;
            _isPlayingAnimation = false;
        }

        #region Fields

        [SerializeField]
        [Space(height: 10)]
        private Transform _locationContainer;

        [SerializeField]
        [Header("Camera")]
        private GameObject _locationCameraPrefab;

        private ViewportHelper _viewportHelper;
        private PanningHelper _panningHelper;
        private GameObject _locationCamera;

        private ILocationTransition _currentTransition;
        private bool _isPlayingAnimation;

        #endregion

        #region Global Settings

        [SerializeField]
        [Header("Global Settings")]
        [Tooltip("Zonesize is Pixelwidth / worldunits (eg. default: 682.66 px / 100)")]
        private float _zoneSize = 6.8266f;

        [SerializeField]
        [Tooltip("Safeframe in Percentage of one zone width, this value is also used for dialog camera movement")]
        private float _safeframePercent = 5.0f;

        #endregion

        #region Implementation Details

        /// <summary>
        /// An interrupted transition's completion still calls back here. Because it no longer
        /// matches _currentTransition, it cannot clear the state of the transition that replaced
        /// it.
        /// </summary>
        private void OnTransitionFinished(ILocationTransition transition)
        {
            // Make sure we haven't already interrupted the transition before updating the status (PEX-2011)
            if (_currentTransition == transition)
            {
                _currentTransition = null;
                _isPlayingAnimation = false;
            }
        }

        #endregion

    }
}
