/*
 * Holds a location's background sprite and moves it so that a chosen zone lines up with the view.
 * Initialization maps each zone asset property to the serialized zone capability whose ID matches
 * the property's CapabilityID. Selecting a zone, by asset property ID or by capability ID, sets
 * CurrentZone and repositions the sprite through GetTargetOffsetPosition and the injected
 * PanningHelper, but only while IsActive is true. Show and FadeInAsync reapply that offset before
 * crossfading the animator, and PanToZoneAsync animates the same offset over time. Save state
 * records CurrentZone's capability ID, which is why restoring goes through the capability lookup
 * rather than the property mapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.GraphicNovel.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class GraphicNovelLocation : MonoBehaviour, IGraphicNovelLocation, IGraphicNovelLocationMetaInformationSource, ILiveRefreshable
    {
        #region Fields
        
        /// <summary>
        /// The animator controller needs states with exactly these names for the crossfades to
        /// play.
        /// </summary>
        private const string _hiddenAnimationStateName = "Hidden";
        private const string _visibleAnimationStateName = "Visible";

        [SerializeField]
        private SpriteRenderer _spriteRenderer;
        [SerializeField, Header("Transitions")]
        private Animator _animator;
        /// <summary>
        /// Capability lookups search this list by ID and take the first match.
        /// </summary>
        [SerializeField, Header("Zone")]
        private List<LocationZoneAssetCapability> _zones;

        private Coroutine _offsetSortingOrderCoroutine;

        private bool _isInUse = false;

        /// <summary>
        /// Keys are zone asset property IDs, values are the capabilities they point to; created in
        /// Awake, so UpdateAssetProperties depends on Awake having run.
        /// </summary>
        private Dictionary<string, LocationZoneAssetCapability> _assetPropertyIdToZoneMapping;
        #endregion

        #region Constructors
        #endregion

        #region Properties
        #region Public Properties

        public string AssetID { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// Decides whether a zone change moves the sprite at once or waits for Show or FadeInAsync.
        /// </summary>
        public bool IsActive { get; set; } = false;
        public IGraphicNovelLocationPanningHelper PanningHelper { get; set; }

        /// <summary>
        /// Null until a zone is selected; GetSaveState stores its ID.
        /// </summary>
        public LocationZoneAssetCapability CurrentZone { get; private set; }

        public Sprite BackgroundSprite
        {
            get { return _spriteRenderer.sprite;  }
            set { _spriteRenderer.sprite = value; }
        }
        public IEnumerable<IAssetProperty> AssetProperties { get; private set; }
        public IAssetUsageTracker UsageTracker { get; private set; }

        public event Action<IAssetInstance> BecameDirty;
        #endregion
        #endregion

        #region Methods
        #region Public Methods

        /// <summary>
        /// Completes synchronously; for a name "Forest" the GameObject becomes "[Forest]
        /// ZALVITIX.GraphicNovel.Assets.GraphicNovelLocation", since GetType() prints the full type
        /// name.
        /// </summary>
        public IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties)
        {
            AssetID = assetID;
            Name = name;
            gameObject.name = $"[{Name}] {GetType()}";

            UpdateAssetProperties(assetProperties);

            return Promise.Resolved();
        }

        /// <summary>
        /// Properties that are not zone properties are kept but otherwise ignored. Mapping entries
        /// are added or overwritten, never removed, so a zone property dropped from a later call
        /// keeps its old entry.
        /// </summary>
        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            AssetProperties = assetProperties;

            foreach (var assetProperty in assetProperties)
            {
                if (assetProperty is LocationZoneAssetProperty)
                {
                    ProcessZoneAssetProperty(assetProperty as LocationZoneAssetProperty);
                }
            }
        }

        public void SetParentTransform(Transform parentTransform)
        {
            // Equals(null) also catches Unity objects that were destroyed while the C# reference
            // is still set.
            if (parentTransform == null || parentTransform.Equals(null))
            {
                Debug.LogErrorFormat("Null parent transform in {0}.{1}()", GetType().Name, nameof(SetParentTransform));
                return;
            }

            if (transform == null || transform.Equals(null))
            {
                Debug.LogErrorFormat("Null transform in {0}.{1}()", GetType().Name, nameof(SetParentTransform));
                return;
            }

            // With worldPositionStays false the local values are kept; the position is then reset
            // to the parent's origin and the location is moved to the last sibling slot.
            transform.SetParent(parentTransform, false);
            transform.localPosition = Vector3.zero;
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// Logs an error and returns null for an empty or unknown ID.
        /// </summary>
        public LocationZoneAssetCapability GetZone(string zoneAssetPropertyID)
        {
            if (!HasZone(zoneAssetPropertyID))
            {
                Debug.LogError("No zone found for asset property ID: " + zoneAssetPropertyID);
                return null;
            }

            return _assetPropertyIdToZoneMapping[zoneAssetPropertyID];
        }

        /// <summary>
        /// An empty ID does nothing silently; an unknown ID logs through GetZone and leaves
        /// CurrentZone as it was, because UpdateZoneCapability ignores null.
        /// </summary>
        public void SetZone(string zoneAssetPropertyID)
        {
            if (string.IsNullOrEmpty(zoneAssetPropertyID))
            {
                return;
            }

            var zone = GetZone(zoneAssetPropertyID);
            UpdateZoneCapability(zone);
        }

        /// <summary>
        /// Searches _zones by capability ID and skips the property mapping; an unknown ID leaves
        /// the zone unchanged without logging.
        /// </summary>
        public void SetZoneCapability(string zoneCapabilityID)
        {
            if (string.IsNullOrEmpty(zoneCapabilityID))
            {
                return;
            }

            var zoneCapability = _zones.FirstOrDefault(z => z.ID == zoneCapabilityID);
            UpdateZoneCapability(zoneCapability);
        }

        public bool HasZone(string zoneAssetPropertyID)
        {
            if (string.IsNullOrEmpty(zoneAssetPropertyID))
            {
                return false;
            }

            return _assetPropertyIdToZoneMapping.ContainsKey(zoneAssetPropertyID);
        }

        /// <summary>
        /// CurrentZone is set at the start, so it reads as the new zone while the animation is
        /// still running. The returned promise resolves from the move's completion callback.
        /// </summary>
        public IPromise PanToZoneAsync(string zoneAssetPropertyID, float duration)
        {
            if (!HasZone(zoneAssetPropertyID))
            {
                return Promise.Rejected(new Exception($"{GetType()} {Name} has no zone with asset property ID {zoneAssetPropertyID}"));
            }

            var zone = GetZone(zoneAssetPropertyID);
            CurrentZone = zone;

            var promise = new Promise();
            // This world position is both the start of the move and the source of the target's y
            // and z.
            var spriteRendererPosition = _spriteRenderer.transform.position;
            var offsetZonePosition = GetTargetOffsetPosition(zone.TargetPosition, spriteRendererPosition);

            StartCoroutine(AnimationCoroutines.MoveToAsync(_spriteRenderer.gameObject, spriteRendererPosition, offsetZonePosition, duration, AnimationCoroutines.EasingFunction.EaseInOut, 
                () =>
                {
                    promise.Resolve();
                }));

            return promise;
        }

        public void Show()
        {
            // Immediately update the offset so that we don't notice if the position updates abruptly in the middle of the transition
            UpdateSpriteOffset();
            if (_animator != null)
            {
                // A zero-length crossfade switches state immediately.
                _animator.CrossFadeInFixedTime(_visibleAnimationStateName, 0);   
            }
        }

        public void Hide()
        {
            if (_animator != null)
            {
                _animator.CrossFadeInFixedTime(_hiddenAnimationStateName, 0);
            }
        }

        public void SetSortingOrderForeground()
        {
            // Within one sorting layer the higher order draws on top, so 10 puts this sprite over
            // any location left at 0.
            _spriteRenderer.sortingOrder = 10;
        }

        public void SetSortingOrderBackground()
        {
            _spriteRenderer.sortingOrder = 0;
        }

        public IPromise FadeInAsync(float duration)
        {
            // Immediately update the offset so that we don't notice if the position updates abruptly in the middle of the transition
            UpdateSpriteOffset();
            _animator.CrossFadeInFixedTime(_visibleAnimationStateName, duration);
            // The promise comes from a timer, not from the animator, so it resolves after duration
            // seconds of scaled time whatever state the animator reaches.
            return WaitAsync(duration);
        }

        public IPromise FadeOutAsync(float duration)
        {
            _animator.CrossFadeInFixedTime(_hiddenAnimationStateName, duration);
            return WaitAsync(duration);
        }

        public IEnumerable<IAssetCapability> GetAssetCapabilities()
        {
            // Returns the serialized list itself.
            return _zones;
        }

        public ISaveStateItem GetSaveState()
        {
            GraphicNovelLocationSaveState saveState = new GraphicNovelLocationSaveState()
            {
                SavedEntityID = this.AssetID,
                CurrentZoneID = this.CurrentZone?.ID
            };

            return saveState;
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            GraphicNovelLocationSaveState locationSaveState = saveState as GraphicNovelLocationSaveState;

            // A wrong save type or another asset's state is logged and ignored.
            if (locationSaveState == null || locationSaveState.SavedEntityID != this.AssetID)
            {
                Debug.LogError($"Invalid save state for location: {this.AssetID}");
                return;
            }

            // A null CurrentZoneID makes this a no-op, so the current zone stays.
            this.SetZoneCapability(locationSaveState.CurrentZoneID);
        }

        public void SetDirty()
        {
            BecameDirty?.Invoke(this);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The dictionary must exist before any properties are processed; if no animator is
        /// assigned, an Animator on the same GameObject is used.
        /// </summary>
        private void Awake()
        {
            UsageTracker = new AssetUsageTracker(this);
            _assetPropertyIdToZoneMapping = new Dictionary<string, LocationZoneAssetCapability>();

            if (_animator == null)
            {
                _animator = gameObject.GetComponent<Animator>();
            }
        }

        private void ProcessZoneAssetProperty(LocationZoneAssetProperty assetProperty)
        {
            // A property whose capability ID matches no zone is skipped without logging.
            var zoneCapability = _zones.Find(z => z.ID == assetProperty.CapabilityID);
            if (zoneCapability != null)
            {
                _assetPropertyIdToZoneMapping[assetProperty.ID] = zoneCapability;
            }
        }

        private void UpdateZoneCapability(LocationZoneAssetCapability zoneCapability)
        {
            if (zoneCapability == null)
            {
                return;
            }

            CurrentZone = zoneCapability;

            // Only update the offset if this location is already active. Otherwise, it'll be updated when it's activated.
            if (IsActive)
            {
                UpdateSpriteOffset();
            }
        }

        private void UpdateSpriteOffset()
        {
            // With no zone or renderer the sprite is left in place.
            if (CurrentZone == null || _spriteRenderer == null)
            {
                return;
            }

            var currentPosition = _spriteRenderer.transform.position;
            _spriteRenderer.transform.position = GetTargetOffsetPosition(CurrentZone.TargetPosition, currentPosition);
        }

        private Vector3 GetTargetOffsetPosition(Vector3 targetZonePosition, Vector3 startingPos)
        {
            // Without a helper the raw zone position is returned, including the zone's own y and
            // z.
            if (PanningHelper == null)
            {
                Debug.LogError($"{nameof(PanningHelper)} is null in {GetType()}");
                return targetZonePosition;
            }

            // Invert the target zone position such that the camera is at the zone's designated position
            var targetPos = new Vector3(targetZonePosition.x * -1, startingPos.y, startingPos.z);

            // This sprite is twice the location's dimensions, so getting the size is doubled to account for that
            var spriteDimensions = _spriteRenderer.bounds.extents * 2;
            return PanningHelper.GetSafePanOffset(targetPos, spriteDimensions);
        }

        private IPromise WaitAsync(float duration)
        {
            var promise = new Promise();
            // The coroutine belongs to this component; if its GameObject is deactivated or
            // destroyed first, the promise stays pending.
            StartCoroutine(WaitAsync(duration, promise));
            return promise;
        }

        private IEnumerator WaitAsync(float duration, IPendingPromise promise)
        {
            yield return new WaitForSeconds(duration);
            promise.Resolve();
        }

        #endregion
        #endregion
    }
}
