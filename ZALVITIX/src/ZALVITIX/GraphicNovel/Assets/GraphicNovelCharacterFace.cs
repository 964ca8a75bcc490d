using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovel.Utils;
using RSG;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    /// <summary>
    /// Graphic novel implementation of the <see cref="IGraphicNovelCharacterFace"/>.
    /// </summary>
    public class GraphicNovelCharacterFace : MonoBehaviour, IGraphicNovelCharacterFace
    {
        [Serializable]
        public class EmotionalState
        {
            public string Name;

            public Sprite Sprite;
        }

        #region Serialized Fields

#pragma warning disable 0649

        [SerializeField]
        [Header("SpriteRenderer")]
        private SpriteRenderer _spriteRenderer;

        [SerializeField]
        private SpriteRenderer _transitionSpriteRenderer;

        [SerializeField]
        private EmotionalState[] _emotionalStates;

        [SerializeField]
        private string _defaultEmotionName = "neutral";

        [SerializeField]
        private float _spriteScaling = 1.0f;

#pragma warning restore 0649

        #endregion

        #region Private Fields

        private readonly Color _colorTransparent = new Color(1, 1, 1, 0);
        private readonly Color _colorVisible = Color.white;

        private Dictionary<string, Sprite> _spriteDictionary = new Dictionary<string, Sprite>();

        private Sprite _currentExpressionSprite;

        private float _transitionDuration;
        private float _transitionDelay;
        private Coroutine _transitionCoroutine;
        private bool _isInUse;

        #endregion

        #region Mono Methods

        private void Awake()
        {
            // Created in Awake, so Show and Hide can register and remove usage from the first
            // call.
            UsageTracker = new AssetUsageTracker(this);

            UpdateSpriteDictionary();

            // Falls back to the first listed state when the prefab has no starting sprite, so
            // CurrentSprite is set before any transition compares against it.
            if (_spriteRenderer.sprite == null && _emotionalStates.Length > 0)
            {
                _spriteRenderer.sprite = _emotionalStates[0].Sprite;
                _currentExpressionSprite = _emotionalStates[0].Sprite;
            }

            // Applied again in SetParentTransform, so the face keeps this scale after each
            // re-parent.
            _spriteRenderer.transform.localScale = Vector3.one * _spriteScaling;

            // Kept across scene loads, so the face survives while characters are rebuilt.
            DontDestroyOnLoad(gameObject);
        }

        public void SetUI(bool isShow)
        {
            _spriteRenderer.enabled = isShow;
        }
        
        #endregion

        #region Private Methods

        /// <summary>
        /// After the transition has finished, this method is called to finalize changes
        /// to the transition's renderers.
        /// </summary>
        /// <param name="targetEmotionSprite">The target emotion sprite that was set for transition.</param>
        private void FinishEmotionTransition(Sprite targetEmotionSprite)
        {
            _transitionCoroutine = null;
            _currentExpressionSprite = targetEmotionSprite;

            _spriteRenderer.sprite = targetEmotionSprite;
            _spriteRenderer.color = _colorVisible;

            // Resetting the overlay to transparent and empty leaves the next transition starting
            // from one visible renderer.
            _transitionSpriteRenderer.color = _colorTransparent;
            _transitionSpriteRenderer.sprite = null;
        }

        #endregion


        #region Methods for IGraphicNovelCharacterFace

        /// <summary>
        /// Move the face to a new parent transform.
        /// </summary>
        /// <param name="parentTransform">parent transform where face will become a child of</param>
        public void SetParentTransform(Transform parentTransform)
        {
            transform.SetParent(parentTransform, worldPositionStays: false);
            transform.localPosition = Vector3.zero;
            _spriteRenderer.transform.localScale = Vector3.one * _spriteScaling;
        }

        public void SetEmotionalStates(IEnumerable<EmotionalState> states)
        {
            // The current emotion is found by sprite identity, so the face keeps its expression
            // when the state list is replaced, provided the new list has that name.
            string currentEmotion = null;

            // Find current emotional state
            if (_spriteRenderer.sprite != null)
            {
                foreach (var sprite in _spriteDictionary)
                {
                    if (sprite.Value == _spriteRenderer.sprite)
                    {
                        currentEmotion = sprite.Key;
                        break;
                    }
                }
            }

            // A null list becomes empty, which clears every sprite and makes later SetEmotion
            // calls log errors.
            _emotionalStates = states != null ? states.ToArray() : new EmotionalState[0];
            UpdateSpriteDictionary();

            // Set to current emotional state
            if (currentEmotion != null)
            {
                // Not animated, so the restored expression appears at once.
                SetEmotion(currentEmotion);
            }
        }

        #endregion

        #region Init
        public IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties)
        {
            AssetID = assetID;
            Name = name;
            AssetProperties = assetProperties;

            // Set emotion to default
            SetEmotion(_defaultEmotionName);

            // Initialization finished
            return Promise.Resolved();
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            AssetProperties = assetProperties;
        }

        public void Show(bool isPlayer = false)
        {
            _spriteRenderer.enabled = true;

            _spriteRenderer.flipX = isPlayer;
            if (_transitionSpriteRenderer != null)
            {
                _transitionSpriteRenderer.enabled = true;
                _transitionSpriteRenderer.flipX = isPlayer;
            }

            IsActive = true;

            UsageTracker.AddUser(this);
        }

        public void Hide()
        {
            IsActive = false;
            // Unlike Show, not guarded, so a Hide without a matching Show still removes a user.
            UsageTracker.RemoveUser(this);

            if (_spriteRenderer != null)
            {
                _spriteRenderer.enabled = false;
            }

            if (_transitionSpriteRenderer != null)
            {
                _transitionSpriteRenderer.enabled = false;
            }
        }

        public void SetEmotion(string name, bool animated = false)
        {
            if (HasSprite(name))
            {
                var targetEmotionSprite = GetSprite(name);

                // Without an overlay renderer the change is instant even when animation is asked
                // for.
                if (animated && _transitionSpriteRenderer != null)
                {
                    StartEmotionTranstition(targetEmotionSprite);
                }
                else if (_spriteRenderer != null)
                {
                    if (_transitionCoroutine != null)
                    {
                        StopCoroutine(_transitionCoroutine);
                        FinishEmotionTransition(targetEmotionSprite);
                    }
                    _spriteRenderer.sprite = targetEmotionSprite;
                    _currentExpressionSprite = targetEmotionSprite;
                }
            }
            else
            {
                Debug.LogError(
                    string.Format("{0} {1} does not have a sprite for emotion {2}", GetType(), Name, name));
            }
        }

        private void StartEmotionTranstition(Sprite targetEmotionSprite)
        {
            //First, check to see if we even need to do animation, won't do anything if the base and new face
            //are the same
            if (_currentExpressionSprite != targetEmotionSprite || _transitionCoroutine != null)
            {
                //Have to get the data we'll need for the lerp
                _transitionDuration = AnimationSettingsManager.CharacterPlayableData.EmotionColorDuration;
                _transitionDelay = AnimationSettingsManager.CharacterPlayableData.EmotionColorDelay;

                //In case this overlaps with another transition, want to stop the previous one
                if (_transitionCoroutine != null)
                {
                    StopCoroutine(_transitionCoroutine);
                }

                //Actually start the transition. Note that this will normally fade out the old sprite but
                //will fade in the new sprite if it is larger
                if (targetEmotionSprite.rect.height > _currentExpressionSprite.rect.height
                    || targetEmotionSprite.rect.width > _currentExpressionSprite.rect.width)
                {
                    //Set up the transition renderer to be transparent, so it can be faded in
                    _transitionSpriteRenderer.color = _colorTransparent;
                    _transitionSpriteRenderer.sprite = targetEmotionSprite;
                    //Fade in the transition. When this is done then also finish the transition
                    //to clean up renderer states for future transitions and finalize with the
                    //input emotion sprite
                    _transitionCoroutine = StartCoroutine(AnimationCoroutines.ChangeAlpha(_transitionSpriteRenderer, 1,
                        _transitionDuration, _transitionDelay, AnimationCoroutines.EasingFunction.EaseInOutCubic,
                        () => FinishEmotionTransition(targetEmotionSprite)));
                }
                else
                {
                    //Set up the transition renderer to be the same as the expression renderer,
                    //so we can do the fade out on it
                    _transitionSpriteRenderer.color = _colorVisible;
                    _transitionSpriteRenderer.sprite = _currentExpressionSprite;
                    _spriteRenderer.sprite = targetEmotionSprite;
                    //Fade out with the transition renderer. When this is done, then also finish
                    //the transition to clean up renderer states for future transition and to
                    //finalize with the input emotion sprite
                    _transitionCoroutine = StartCoroutine(AnimationCoroutines.ChangeAlpha(_transitionSpriteRenderer, 0,
                        _transitionDuration, _transitionDelay, AnimationCoroutines.EasingFunction.EaseInOutCubic,
                        () => FinishEmotionTransition(targetEmotionSprite)));
                }
            }
        }

        #endregion

        #region IAssetInstance Members

        public string ID { get; set; }

        public string AssetID { get; private set; }

        public string Name { get; private set; }

        public bool IsActive { get; private set; }

        public GameObject GameObject { get { return gameObject; } }

        public event Action BecameDirty;

        /// <summary>
        /// Notify listeners of a change.
        /// </summary>
        public void SetDirty()
        {
            if (BecameDirty != null)
            {
                BecameDirty();
            }
        }

        #endregion

        #region IGraphicNovelCharacterFace Members

        public EmotionalState[] EmotionalStates { get { return _emotionalStates; } }

        public Sprite CurrentSprite { get { return _currentExpressionSprite; } }

        #endregion

        #region IAssetMetaInformationSource Members

        public IEnumerable<IAssetProperty> AssetProperties { get; private set; }

        #endregion

        #region IAssetInstance: Members

        public IAssetUsageTracker UsageTracker { get; private set; }
        #endregion

        #region Utility Methods

        private Sprite GetSprite(string emotionalState)
        {
            if (!HasSprite(emotionalState))
            {
                Debug.LogError(string.Format("No sprite found for animation state: {0}", emotionalState));
                return null;
            }

            // Keys are stored lowercased, so lookups ignore case; "Happy" finds a state named
            // "happy".
            return _spriteDictionary[emotionalState.ToLowerInvariant()];
        }

        private bool HasSprite(string emotionalState)
        {
            if (string.IsNullOrEmpty(emotionalState))
            {
                Debug.LogError(string.Format("Empty {0} in {1}.{2}()", "emotionalState", GetType(), "HasSprite"));
                return false;
            }
            return _spriteDictionary.ContainsKey(emotionalState.ToLowerInvariant());
        }

        private void UpdateSpriteDictionary()
        {
            _spriteDictionary.Clear();

            foreach (var emotionalState in _emotionalStates)
            {
                // States with no sprite or no name are skipped, so those names read as missing.
                if (emotionalState.Sprite != null && !string.IsNullOrEmpty(emotionalState.Name))
                {
                    _spriteDictionary.AddWithLowerKey(emotionalState.Name, emotionalState.Sprite);
                }
            }
        }

        #endregion
    }
}
