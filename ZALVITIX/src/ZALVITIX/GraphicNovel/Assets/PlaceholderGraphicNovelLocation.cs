using System.Collections;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.GraphicNovel.Utils;
using RSG;
using TMPro;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class PlaceholderGraphicNovelLocation : MonoBehaviour, IGraphicNovelLocation
    {
        #region Fields

        private const string _hiddenAnimationStateName = "Hidden";
        private const string _visibleAnimationStateName = "Visible";

        [SerializeField]
        private SpriteRenderer _spriteRenderer;
        [SerializeField]
        private TMP_Text _nameText;
        [SerializeField]
        private Animator _animator;

        private int _baseLayerIndex;
        private bool _isInUse = false;
        #endregion

        #region Constructors
        #endregion

        #region Properties
        #region Public Properties
        public string AssetID { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Give direct access to this component's GameObject, transform and renderer.
        /// </summary>
        public GameObject GameObject { get { return gameObject; } }
        public Transform Transform { get { return transform; } }
        public SpriteRenderer SpriteRenderer { get { return _spriteRenderer; } }
        public IGraphicNovelLocationPanningHelper PanningHelper { get; set; }

        /// <summary>
        /// Reports no zone.
        /// </summary>
        public LocationZoneAssetCapability CurrentZone { get { return null; } }
        public IEnumerable<IAssetProperty> AssetProperties { get; private set; }
        public IAssetUsageTracker UsageTracker { get; private set; }
        #endregion
        #endregion

        #region Methods
        #region Public Methods
        /// <summary>
        /// The properties passed here are not stored; AssetProperties stays null until
        /// UpdateAssetProperties is called.
        /// </summary>
        public IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties)
        {
            AssetID = assetID;
            Name = name;
            _nameText.text = name;
            gameObject.name = $"[{Name}] {GetType()}";

            return Promise.Resolved();
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            AssetProperties = assetProperties;
        }

        public void SetParentTransform(Transform parentTransform)
        {
            // Keeps the local position instead of resetting it, then moves the object to the last
            // sibling slot.
            transform.SetParent(parentTransform, false);
            transform.SetAsLastSibling();
        }

        public void Show()
        {
            if (_animator != null)
            {
                _animator.CrossFadeInFixedTime(_visibleAnimationStateName, 0);
            }

            // The text is shown at once, alongside the zero-length crossfade.
            _nameText.alpha = 1;
            IsActive = true;
        }

        public void Hide()
        {
            if (_animator != null)
            {
                _animator.CrossFadeInFixedTime(_hiddenAnimationStateName, 0);
            }

            _nameText.alpha = 0;
            IsActive = false;
        }

        public void SetSortingOrderForeground()
        {
            _spriteRenderer.sortingOrder = 10;
        }

        public void SetSortingOrderBackground()
        {
            _spriteRenderer.sortingOrder = 0;
        }

        public IPromise FadeInAsync(float duration)
        {
            // The name text appears at full alpha immediately while the sprite fades over
            // duration, and IsActive is not changed here.
            _animator.CrossFadeInFixedTime(_visibleAnimationStateName, duration);
            _nameText.alpha = 1;
            return WaitAsync(duration);
        }

        public IPromise FadeOutAsync(float duration)
        {
            _animator.CrossFadeInFixedTime(_hiddenAnimationStateName, duration);
            // The name text disappears at once instead of fading.
            _nameText.alpha = 0;
            return WaitAsync(duration);
        }

        public LocationZoneAssetCapability GetZone(string zoneAssetPropertyID)
        {
            return null;
        }

        public bool HasZone(string zoneAssetPropertyID)
        {
            return false;
        }

        public void SetZone(string zoneAssetPropertyID)
        {

        }

        public void SetZoneCapability(string zoneCapabilityID)
        {

        }

        public IPromise PanToZoneAsync(string zoneAssetPropertyID, float duration)
        {
            // Nothing moves, but callers still wait the same time as a real pan.
            return WaitAsync(duration);
        }

        public ISaveStateItem GetSaveState()
        {
            GraphicNovelLocationSaveState saveState = new GraphicNovelLocationSaveState()
            {
                SavedEntityID = this.AssetID,
                CurrentZoneID = null
            };

            return saveState;
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            
        }
        #endregion

        #region Private Methods

        private void Awake()
        {
            UsageTracker = new AssetUsageTracker(this);

            // If no animator is assigned, an Animator on the same GameObject is used.
            if (_animator == null)
            {
                _animator = gameObject.GetComponent<Animator>();
            }

            // Keeps the location alive across scene loads.
            DontDestroyOnLoad(this.gameObject);
        }

        public void SetUI(bool isShow)
        {
            // The name text is cleared whatever isShow is, and Show does not restore it.
            _spriteRenderer.enabled = isShow;
            _nameText.text = string.Empty;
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
