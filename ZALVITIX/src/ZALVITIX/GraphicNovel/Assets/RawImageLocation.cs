/*
 * Shows a single sprite as a location background with no zones. Transitions drive it through Show,
 * Hide, the sorting-order setters and the fade methods, which all act on one SpriteRenderer. Show
 * and Hide set the color outright, while each fade starts a coroutine that moves the alpha from
 * its current value and resolves a promise when done. The sprite is rescaled to cover the viewport
 * whenever the sprite or the panning helper is set. Zone, pan and save calls are accepted but only
 * return empty results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.GraphicNovel.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class RawImageLocation : MonoBehaviour, IGraphicNovelLocation
    {
        /// <summary>
        /// Name of the Unity layer that Awake assigns to this GameObject.
        /// </summary>
        private const string _layerName = "Backgrounds";

        // Rendering:
        [SerializeField] private SpriteRenderer _spriteRenderer;

        // Panning:
        private IGraphicNovelLocationPanningHelper _panningHelper;

        #region IAssetInstance implementation

        public string AssetID { get; private set; }
        public string Name { get; private set; }

        public string Description { get; private set; }

        #endregion


        #region IGraphicNovelLocation implementation

        public bool IsActive { get; set; }

        public IGraphicNovelLocationPanningHelper PanningHelper
        {
            get { return _panningHelper; }
            // Setting the helper rescales the sprite, as setting BackgroundSprite does. Scaling
            // waits until both are present, so they may be set in either order.
            set
            {
                _panningHelper = value;
                UpdateSpriteScale();
            }
        }

        public LocationZoneAssetCapability CurrentZone
        { 
            // No zones for this location
            get { return null; }
        }

        public Sprite BackgroundSprite
        {
            get { return _spriteRenderer.sprite; }
            set
            {
                _spriteRenderer.sprite = value;
                UpdateSpriteScale();
            }
        }

        #endregion


        #region IAssetProperty implementation

        public IEnumerable<IAssetProperty> AssetProperties { get; private set; }

        #endregion

        #region IAssetInstance implementation

        /// <summary>
        /// Created in Awake, so it stays null until the component has woken.
        /// </summary>
        public IAssetUsageTracker UsageTracker { get; private set; }

        #endregion

        #region IAssetInstance implementation

        public IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties)
        {
            AssetID = assetID;
            Name = name;
            // The GameObject is renamed to the asset name in brackets followed by the full type
            // name.
            gameObject.name = $"[{Name}] {GetType()}";

            UpdateAssetProperties(assetProperties);

            return Promise.Resolved();
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            // The given sequence itself is kept, not copied. RawImageLocationRepresentation passes
            // its own container here, so later updates to that container show through.
            AssetProperties = assetProperties;
        }

        #endregion


        #region ISceneItem implementation

        public void SetParentTransform(Transform parentTransform)
        {
            // A missing parent or own transform only logs an error, and the object keeps its
            // current parent.
            if (parentTransform == null || parentTransform.Equals(null))
            {
                Debug.LogErrorFormat("Null parent transform in {0}.{1}()", GetType().Name, "SetParentTransform");
                return;
            }

            if (transform == null || transform.Equals(null))
            {
                Debug.LogErrorFormat("Null transform in {0}.{1}()", GetType().Name, "SetParentTransform");
                return;
            }

            // Passing false keeps the local position, rotation and scale rather than the world
            // ones. The position is then reset so the background sits at the parent's origin, and
            // it is ordered after the parent's other children.
            transform.SetParent(parentTransform, false);
            transform.localPosition = Vector3.zero;
            transform.SetAsLastSibling();
        }

        #endregion


        #region ILocationAssetInstance implementation

        /// <summary>
        /// There are no zones: GetZone returns null, HasZone returns false, and PanToZoneAsync
        /// resolves at once.
        /// </summary>
        public LocationZoneAssetCapability GetZone(string zoneAssetPropertyID)
        {
            return null;
        }

        public void SetZone(string zoneAssetPropertyID)
        {
            // Nothing to do
        }

        public void SetZoneCapability(string zoneCapabilityID)
        {
            // Nothing to do
        }

        public bool HasZone(string zoneAssetPropertyID)
        {
            return false;
        }

        public IPromise PanToZoneAsync(String zoneAssetPropertyID, float duration)
        {
            return Promise.Resolved();
        }

        #endregion

        #region ISceneElement implementation

        public void Show()
        {
            // Show and Hide switch at once, with no fade, to opaque white or fully transparent.
            // Hide also zeroes the RGB values, which the fades set back to white.
            _spriteRenderer.color = Color.white;
        }

        public void Hide()
        {
            _spriteRenderer.color = Color.clear;
        }

        public void SetSortingOrderForeground()
        {
            // 10 for the foreground and 0 for the background keep the start of a transition in
            // front of the end while both fade.
            _spriteRenderer.sortingOrder = 10;
        }

        public void SetSortingOrderBackground()
        {
            _spriteRenderer.sortingOrder = 0;
        }

        public IPromise FadeInAsync(float duration)
        {
            Promise promise = new Promise();
            // The fade starts from the current alpha. After Hide, a fade-in runs from 0 to 1; on
            // an already opaque location it holds alpha 1 for the whole duration before resolving.
            float startAlpha = _spriteRenderer.color.a;
            StartCoroutine(FadeAsync(startAlpha, 1f, duration, promise));

            return promise;
        }

        public IPromise FadeOutAsync(float duration)
        {
            Promise promise = new Promise();
            float startAlpha = _spriteRenderer.color.a;
            StartCoroutine(FadeAsync(startAlpha, 0f, duration, promise));

            return promise;
        }

        #endregion

        #region ISaveable implementation

        public ISaveStateItem GetSaveState()
        {
            // Only the asset ID is saved. With no zones the zone ID is always null, and restoring
            // needs nothing.
            return new GraphicNovelLocationSaveState
            {
                SavedEntityID = AssetID,
                CurrentZoneID = null
            };
        }

        #endregion

        #region ILoadable implementation

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            // Nothing to do
        }

        #endregion

        #region Unity interface

        private void Awake()
        {
            // The serialized reference is replaced by the renderer on this GameObject, so a
            // SpriteRenderer must already be attached; RawImageLocationRepresentation adds one
            // before this component.
            _spriteRenderer = GetComponent<SpriteRenderer>();
            UsageTracker = new AssetUsageTracker(this);

            gameObject.layer = LayerMask.NameToLayer(_layerName);
        }

        /// <summary>
        /// Each frame sets the alpha to the linear point between startAlpha and endAlpha for the
        /// elapsed time; fading from 0 to 1 over 2 seconds gives 0.25 after 0.5 seconds. Time.time
        /// is scaled game time, so a time scale of 0 holds the fade where it is.
        /// </summary>
        private IEnumerator FadeAsync(float startAlpha, float endAlpha, float duration, IPendingPromise promise)
        {
            float startTime = Time.time;
            float endTime = startTime + duration;

            float currentTime = startTime;
            while (currentTime < endTime)
            {
                float alpha = Mathf.Lerp(startAlpha, endAlpha, (currentTime - startTime) / duration);
                _spriteRenderer.color = new Color(1f, 1f, 1f, alpha);

                yield return null;
                currentTime = Time.time;
            }

            // The exact end alpha is set after the loop, because the last frame inside it stops
            // short of endTime. With a duration of 0 or less the loop is skipped, and the promise
            // resolves inside StartCoroutine, before the fade method returns.
            _spriteRenderer.color = new Color(1f, 1f, 1f, endAlpha);

            promise.Resolve();
        }

        #endregion

        #region Methods

        private void UpdateSpriteScale()
        {
            // Scaling waits until the helper, its viewport helper, the renderer and a sprite are
            // all present.
            if (PanningHelper?.ViewportHelper == null || _spriteRenderer == null || _spriteRenderer.sprite == null)
            {
                return;
            }

            Vector3 spriteBoundsSize = _spriteRenderer.sprite.bounds.size;
            float viewportWidth = PanningHelper.ViewportHelper.Width;
            float viewportHeight = PanningHelper.ViewportHelper.Height;

            float spriteRatioXToFitViewport = viewportWidth / spriteBoundsSize.x;
            float spriteRatioYToFitViewport = viewportHeight / spriteBoundsSize.y;
            // The larger ratio makes the sprite cover the whole viewport and crops the other axis.
            // A 16 by 9 viewport and a 20 by 10 sprite give ratios of 0.8 and 0.9, so a scale of
            // 0.9 yields an 18 by 9 sprite.
            float scale = Mathf.Max(spriteRatioXToFitViewport, spriteRatioYToFitViewport);

            // The covering scale is then enlarged by the factor 1 + 2 * SafeFramePercent / 100.
            _spriteRenderer.transform.localScale = Vector3.one * scale * (1 + 2 * PanningHelper.SafeFramePercent / 100);
        }

        #endregion
    }
}
