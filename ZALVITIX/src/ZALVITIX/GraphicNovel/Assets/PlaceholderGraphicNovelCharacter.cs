using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.UI;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class PlaceholderGraphicNovelCharacter : MonoBehaviour, IGraphicNovelCharacter
    {
        #region Fields

        [SerializeField]
        private SpriteRenderer _baseRenderer;

        [SerializeField, Header("Debug Labels")]
        private TMP_Text _nameLabel;
        [SerializeField]
        private TMP_Text _currentEmotionLabel;

        /// <summary>
        /// Captured in Awake before Hide sets the color to clear; Show restores it.
        /// </summary>
        private Color _defaultBaseRendererColor;
        /// <summary>
        /// Filled only by InitAsync and never cleared, so a second InitAsync adds or overwrites
        /// entries.
        /// </summary>
        private Dictionary<string, EmotionAssetProperty> _emotionAssetProperties;
        private bool _isInUse;
        private CharacterAvatar _avatar;
        private List<IAssetInputCapability> _assetInputs;
        #endregion

        #region Constructors
        #endregion

        #region Properties
        #region Public Properties
        /// <summary>
        /// Reports active whether shown or hidden.
        /// </summary>
        public bool IsActive { get { return true; } }
        public string AssetID { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Stored in the renderer's flipX, so marking a character as the player mirrors its sprite
        /// horizontally.
        /// </summary>
        public bool IsPlayer
        {
            get => _baseRenderer.flipX;
            set => _baseRenderer.flipX = value;
        }

        public IEnumerable<IAssetProperty> AssetProperties { get; private set; }
        public IEnumerable<IAssetInputCapability> AssetInputs { get { return _assetInputs; } }
        public IAssetUsageTracker UsageTracker { get; private set; }

        /// <summary>
        /// The old avatar is detached before the new one is attached, so _assetInputs holds at most
        /// the current avatar; assigning null only detaches.
        /// </summary>
        public CharacterAvatar Avatar
        {
            get { return _avatar; }
            set
            {
                if (_avatar != null)
                {
                    _avatar.ParentAssetInstance = null;
                    _assetInputs.Remove(_avatar);
                }

                _avatar = value;

                if (_avatar != null)
                {
                    _avatar.ParentAssetInstance = this;
                    _assetInputs.Add(_avatar);
                }
            }
        }
        #endregion

        public event Action BecameDirty;
        #endregion

        #region Methods
        #region Public Methods
        /// <summary>
        /// Needs Awake to have created the emotion dictionary; returns an already resolved promise.
        /// </summary>
        public IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties)
        {
            AssetID = assetID;
            Name = name;
            _nameLabel.text = name;
            _currentEmotionLabel.text = string.Empty;
            this.gameObject.name = $"[{Name}] {GetType()}";

            AssetProperties = assetProperties;

            foreach (var assetProperty in assetProperties)
            {
                if (assetProperty is EmotionAssetProperty)
                {
                    _emotionAssetProperties[assetProperty.ID] = assetProperty as EmotionAssetProperty;
                }
            }

            return Promise.Resolved();
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            // Only replaces the stored list; the emotion index is not rebuilt, so emotions in the
            // new properties are not available to SetEmotion.
            AssetProperties = assetProperties;
        }

        public void SetCharacterPlayableDirector(CharacterPlayableDirector characterPlayableDirector)
        {

        }

        public void ReleaseAssetInputInstances()
        {

        }

        public void Show()
        {
            _baseRenderer.color = _defaultBaseRendererColor;
            _nameLabel.alpha = 1;
            _currentEmotionLabel.alpha = 1;
        }

        public void Hide()
        {
            if (_baseRenderer != null)
            {
                // A clear color hides the sprite while the renderer stays enabled.
                _baseRenderer.color = Color.clear;
            }

            _nameLabel.alpha = 0;
            _currentEmotionLabel.alpha = 0;
        }

        public void SetParentTransform(Transform parentTransform)
        {
            transform.SetParent(parentTransform, false);
            transform.SetAsLastSibling();
        }
        
        public void SetEmotion(string emotionAssetPropertyID)
        {
            // An unknown ID leaves the previous text in place; a null ID makes TryGetValue throw
            // ArgumentNullException.
            if (_emotionAssetProperties.TryGetValue(emotionAssetPropertyID, out EmotionAssetProperty emotionAssetProperty))
            {
                _currentEmotionLabel.text = emotionAssetProperty.Name;
            }
        }

        public void SetDirty()
        {
            BecameDirty?.Invoke();
        }
        #endregion

        #region Private Methods
        private void Awake()
        {
            UsageTracker = new AssetUsageTracker(this);
            // Must run before Hide, or the captured default would be Color.clear.
            _defaultBaseRendererColor = _baseRenderer.color;
            _emotionAssetProperties = new Dictionary<string, EmotionAssetProperty>();
            _assetInputs = new List<IAssetInputCapability>();

            Hide();
            
            // Keeps the character alive across scene loads.
            DontDestroyOnLoad(this.gameObject);
        }

        public void SetUI(bool isShow)
        {
            // Both labels are cleared whatever isShow is, and Show does not refill them.
            _baseRenderer.enabled = isShow;
            _nameLabel.text = string.Empty;
            _currentEmotionLabel.text = string.Empty;
        }

        private void FlipLabelsIfNecessary()
        {
            var nameLabelScale = _nameLabel.transform.localScale;
            var nameLabelScaleX = Mathf.Abs(nameLabelScale.x);
            // Keeps the scale's size but sets its sign: positive for the player, negative
            // otherwise. For example, x = -2 with IsPlayer true becomes 2.
            nameLabelScale.x = IsPlayer ? nameLabelScaleX : -nameLabelScaleX;
            _nameLabel.transform.localScale = nameLabelScale;

            var emotionLabelScale = _currentEmotionLabel.transform.localScale;
            var emotionLabelScaleX = Mathf.Abs(emotionLabelScale.x);
            emotionLabelScale.x = IsPlayer ? emotionLabelScaleX : -emotionLabelScaleX;
            _currentEmotionLabel.transform.localScale = emotionLabelScale;
        }
        #endregion
        #endregion
    }
}
