/*
 * Places a graphic novel character face asset under a container transform and keeps a chosen
 * emotion applied to it. The required asset ID comes from an asset input property. A matching face
 * instance passed to SetAssetInputInstance replaces the current one, and a different previous face
 * is hidden and removed from its usage tracker. SetEmotion looks up an emotion capability by ID
 * and stores its state name, which is reapplied whenever the face instance changes, so an emotion
 * chosen before any face arrives still takes effect. OnDestroy detaches the property handler and
 * releases the current face.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class GraphicNovelCharacterFaceAssetInputCapability : MonoBehaviour, IAssetInputCapability<IGraphicNovelCharacterFace>
    {
        #region fields

        [SerializeField]
        private string _capabilityID;
        [SerializeField]
        private string _capabilityName;
        [SerializeField]
        private Transform _faceContainer;

        /// <summary>
        /// Emotion list set in the inspector or replaced by SetSupportedEmotions. SetEmotion and
        /// HasEmotionCapability search it by ID.
        /// </summary>
        [SerializeField]
        private List<EmotionAssetCapability> _supportedEmotions;

        private IAssetInputProperty _assetProperty;
        /// <summary>
        /// State name from the last successful SetEmotion call. Null or empty means no emotion is
        /// applied to a new face.
        /// </summary>
        private string _currentEmotionName;

        #endregion

        #region events
        public event Action<IAssetInputCapability> RequiredAssetChanged;
        public event Action AssetInstanceChanged;
        #endregion

        #region properties

        public string ID => _capabilityID;
        public string Name => _capabilityName;
        public string Type => "asset-input";
        public string RequiredAssetID => _assetProperty?.AssetID;
        public string RequiredAssetRepresentationType => "graphic-novel-character-face";
        IAssetInstance IAssetInputCapability.CurrentAssetInputInstance => CurrentAssetInputInstance;
        public IGraphicNovelCharacterFace CurrentAssetInputInstance { get; private set; }
        public IAssetInstance ParentAssetInstance { get; set; }

        public IEnumerable<EmotionAssetCapability> SupportedEmotions => _supportedEmotions;

        #endregion

        #region methods

        public void SetAssetInputProperty(IAssetInputProperty assetProperty)
        {
            if (assetProperty == null)
            {
                Debug.LogErrorFormat("Null asset property in {0}.{1}()", GetType(), nameof(SetAssetInputProperty));
                return;
            }

            if (_assetProperty != null)
            {
                _assetProperty.AssetInputChanged -= AssetProperty_AssetInputChanged;
            }

            _assetProperty = assetProperty;
            _assetProperty.AssetInputChanged += AssetProperty_AssetInputChanged;
        }

        public void SetAssetInputInstance(IAssetInstance assetInstance)
        {
            // Only a face instance whose AssetID equals the property's current asset ID is
            // accepted. Anything else, including null, is logged and dropped.
            if (assetInstance is IGraphicNovelCharacterFace graphicNovelCharacterFace
                && graphicNovelCharacterFace.AssetID == RequiredAssetID)
            {
                // Because the argument is typed as IGraphicNovelCharacterFace, this call resolves
                // to the private overload that performs the swap rather than recursing into this
                // method.
                SetAssetInputInstance(graphicNovelCharacterFace);
            }
            else
            {
                Debug.LogErrorFormat("Invalid asset instance in {0}: {1} (required type {2}, asset ID {3})",
                    GetType(), assetInstance, typeof(IGraphicNovelCharacterFace), RequiredAssetID);
            }
        }

        public void SetEmotion(string capabilityID)
        {
            if (!HasEmotionCapability(capabilityID))
            {
                Debug.LogError($"{GetType()} {_capabilityName} has no emotion capability for ID {capabilityID}");
                return;
            }

            // Find returns a match here because HasEmotionCapability has just checked the same
            // predicate.
            var emotion = _supportedEmotions.Find(e => e.ID == capabilityID);

            _currentEmotionName = emotion.Name;

            UpdateAssetInstanceEmotion();
        }

        public bool HasEmotionCapability(string capabilityID)
        {
            return _supportedEmotions.Exists(e => e.ID == capabilityID);
        }

        #endregion

        #region handlers

        private void OnDestroy()
        {
            if (_assetProperty != null)
            {
                _assetProperty.AssetInputChanged -= AssetProperty_AssetInputChanged;
                _assetProperty = null;
            }

            if (CurrentAssetInputInstance != null)
            {
                CurrentAssetInputInstance.UsageTracker.RemoveUser(this);
                CurrentAssetInputInstance = null;
            }
        }

        #endregion

        #region utility

        private void SetAssetInputInstance(IGraphicNovelCharacterFace assetInstance)
        {
            // True only when a different face is already held. On the first assignment nothing is
            // hidden and AssetInstanceChanged is not raised; setting the same face again also
            // skips both steps.
            var hideCurrentInstance = CurrentAssetInputInstance != null && assetInstance != CurrentAssetInputInstance;

            if (hideCurrentInstance)
            {
                CurrentAssetInputInstance.Hide();
                CurrentAssetInputInstance.UsageTracker.RemoveUser(this);
            }

            CurrentAssetInputInstance = assetInstance;
            // The face is reparented and registered before the stored emotion is reapplied, so a
            // newly arrived face shows the emotion chosen earlier.
            CurrentAssetInputInstance.SetParentTransform(_faceContainer);
            CurrentAssetInputInstance.UsageTracker.AddUser(this);

            UpdateAssetInstanceEmotion();

            if (hideCurrentInstance && AssetInstanceChanged != null)
            {
                AssetInstanceChanged();
            }
        }

        private void UpdateAssetInstanceEmotion()
        {
            if (!string.IsNullOrEmpty(_currentEmotionName) && CurrentAssetInputInstance != null)
            {
                CurrentAssetInputInstance.SetEmotion(_currentEmotionName, false);
            }
        }

        private void AssetProperty_AssetInputChanged()
        {
            if (RequiredAssetChanged != null)
            {
                RequiredAssetChanged(this);
            }
        }

        public void SetSupportedEmotions(List<string> emotionalStateNames)
        {
            // A null or empty list leaves the current emotions unchanged. Each name becomes an
            // entry whose ID adds the prefix em_; for example, the name happy gives the ID
            // em_happy, which is the value SetEmotion must then receive.
            if (emotionalStateNames != null && emotionalStateNames.Count() > 0)
            {
                var emotions = new List<EmotionAssetCapability>();

                foreach(var name in emotionalStateNames)
                {
                    var newEmotionCapability = new EmotionAssetCapability()
                    {
                        ID = $"em_{name}",
                        Name = name
                    };
                    emotions.Add(newEmotionCapability);
                }

                _supportedEmotions = emotions;
            }
        }

        #endregion
    }
}
