/*
 * Drives a graphic novel character made of layered sprite renderers, image inputs, a face input
 * and a display-name input. Awake indexes the serialized image inputs by ID, parents every input
 * to this instance and builds the optional emotion color UI. InitAsync and UpdateAssetProperties
 * then send each asset property, by its type, to the matching input or to an
 * emotion-ID-to-capability map that SetEmotion reads later. Show and Hide toggle IsActive, the
 * usage tracker and the renderer flips, and pass the body, face and theme UI objects to the
 * playable director. That director must be set through SetCharacterPlayableDirector before either
 * call, and Update keeps the face hidden while a "special" outfit sprite is shown.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.UI;
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    /// <summary>
    /// Graphic novel implementation of the <see cref="ICharacterAssetInstance"/>.
    /// Keeps track of a character's emotional state and face. A character is made
    /// up of several images that are layered in a specific order.
    /// </summary>
    public class GraphicNovelCharacter : MonoBehaviour, IGraphicNovelCharacter
    {
        #region Serialized Fields

#pragma warning disable 0649

        /// <summary>
        /// Bottom layer of the body; UpdateSpriteRendererGroup flips it together with the hair and
        /// outfit renderers.
        /// </summary>
        [SerializeField]
        [Header("Renderers: Base")]
        private SpriteRenderer _baseRenderer;

        [SerializeField]
        [Header("Renderers: Customization")]
        private SpriteRenderer _hairRenderer;

        /// <summary>
        /// Its sprite name also decides face visibility each frame, in
        /// SetFaceActiveStateBaseOnCurrentOutfit.
        /// </summary>
        [SerializeField]
        private SpriteRenderer _outfitRenderer;

        /// <summary>
        /// Parent for the emotion color UI; when it is null, CreateCharacterUi builds no emotion UI
        /// at all.
        /// </summary>
        [SerializeField]
        [Header("Character UI")]
        private Transform _uiParentTransform;

        /// <summary>
        /// Read and written through IsPlayer, so marking a character as the player also flips every
        /// body renderer horizontally on the next Show.
        /// </summary>
        [SerializeField]
        [Header("Rendering Group")]
        private bool _globalFlipX;

        [SerializeField]
        private bool _globalFlipY;

        /// <summary>
        /// Serialized in inspector order; Awake copies the non-null entries into _assetInputs and
        /// indexes those with a usable ID in _imageAssetInputsDictionary.
        /// </summary>
        [SerializeField]
        private List<ImageAssetInputCapability> _imageAssetInputs;

        [SerializeField]
        private GraphicNovelCharacterFaceAssetInputCapability _faceAssetInput;

        [SerializeField]
        private TextInputAssetCapability _displayNameInput;

#pragma warning restore 0649

        #endregion

        #region Private Fields

        private string _assetName;

        /// <summary>
        /// Holds only the first input for each non-empty ID, so properties whose capability ID is
        /// duplicated or empty never reach the later inputs.
        /// </summary>
        private Dictionary<string, ImageAssetInputCapability> _imageAssetInputsDictionary;

        /// <summary>
        /// Maps an emotion asset property ID to a face capability ID; filled while properties are
        /// processed and read by SetEmotion.
        /// </summary>
        private Dictionary<string, string> _emotionAssetPropertyToCapabilityIdMapping;

        /// <summary>
        /// Stays null when there is no UI parent or the prefab lookup fails, so each use is
        /// null-checked.
        /// </summary>
        private ICharacterEmotionUI _characterEmotionUI;

        /// <summary>
        /// Not set in this class's setup; Show and Hide dereference it, so
        /// SetCharacterPlayableDirector has to run before either of them.
        /// </summary>
        private CharacterPlayableDirector _characterPlayableDirector;

        private bool _isInUse;

        private List<IAssetInputCapability> _assetInputs;

        /// <summary>
        /// Also kept in _assetInputs while assigned; see the Avatar setter.
        /// </summary>
        private CharacterAvatar _avatar;

        #endregion

        #region Mono Methods

        private void Awake()
        {
            // Created here rather than at the field so that Show and OnHideFinished have a tracker
            // from the first frame onward.
            UsageTracker = new AssetUsageTracker(this);
            _assetInputs = new List<IAssetInputCapability>();

            // Create dictionary of image asset inputs by capability ID
            _imageAssetInputsDictionary = new Dictionary<string, ImageAssetInputCapability>();
            _emotionAssetPropertyToCapabilityIdMapping = new Dictionary<string, string>();
            foreach (var imageAssetInput in _imageAssetInputs)
            {
                // Null list slots are skipped entirely: they are neither indexed, parented nor
                // exposed through AssetInputs.
                if (imageAssetInput == null)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(imageAssetInput.ID)
                    && !_imageAssetInputsDictionary.ContainsKey(imageAssetInput.ID))
                {
                    _imageAssetInputsDictionary.Add(imageAssetInput.ID, imageAssetInput);
                }
                
                // Runs even for inputs left out of the dictionary, so every non-null input still
                // gets this instance as its parent and appears in AssetInputs.
                imageAssetInput.ParentAssetInstance = this;
                _assetInputs.Add(imageAssetInput);
            }

            CreateCharacterUi();

            if (_faceAssetInput != null)
            {
                _faceAssetInput.ParentAssetInstance = this;
                // Added after the image inputs, so AssetInputs lists image inputs first and then
                // the face.
                _assetInputs.Add(_faceAssetInput);
                // Unsubscribed again in OnDestroy; the handler re-applies show or hide whenever
                // the face input swaps its current instance.
                _faceAssetInput.AssetInstanceChanged += FaceAssetInput_AssetInstanceChanged;
            }
        }

        private void Update()
        {
            // Runs once per frame, so an outfit change takes effect on the next frame without any
            // explicit call.
            SetFaceActiveStateBaseOnCurrentOutfit();
        }

        /// <summary>
        /// Set the face sprite renderer active state based on current player outfit. Specifically,
        /// the face will be hidden if the outfit sprite renderer is showing a sprite with name
        /// containing "special".
        /// </summary>
        private void SetFaceActiveStateBaseOnCurrentOutfit()
        {
            // Return if character is not active
            if (!IsActive)
            {
                return;
            }

            // Both flags guard against missing references; without a current face instance and an
            // outfit sprite the face is left as it is.
            var hasCurrentInstance = _faceAssetInput != null && _faceAssetInput.CurrentAssetInputInstance != null;
            var hasOutfitSprite = _outfitRenderer != null && _outfitRenderer.sprite != null;

            // Set face active state if non-null sprite
            if (hasCurrentInstance)
            {
                if (hasOutfitSprite)
                {
                    var isShowingFace = _faceAssetInput.CurrentAssetInputInstance.IsActive;
                    // Case-insensitive match. For example, an outfit sprite named
                    // "Outfit_Special_01" lowercases to "outfit_special_01", which contains
                    // "special", so the face is hidden.
                    var isHidingFace =
                        _outfitRenderer.sprite.name.ToLower().Contains("special");
                    if (isHidingFace)
                    {
                        // Hide if currently showing
                        if (isShowingFace)
                        {
                            // Calls Hide and Show only when the state actually differs, so the
                            // face's usage tracker is not hit every frame.
                            _faceAssetInput.CurrentAssetInputInstance.Hide();
                        }
                    }
                    else
                    {
                        // Show if currently hiding
                        if (!isShowingFace)
                        {
                            // Passes IsPlayer so the face flips horizontally the same way the body
                            // renderers do.
                            _faceAssetInput.CurrentAssetInputInstance.Show(IsPlayer);
                        }
                    }
                }
            }
        }

        private void OnDestroy()
        {
            if (_faceAssetInput != null)
            {
                _faceAssetInput.AssetInstanceChanged -= FaceAssetInput_AssetInstanceChanged;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Construct the UI for this character: emotion indicator and any other
        /// character UI required (something that sticks to character).
        /// </summary>
        private void CreateCharacterUi()
        {
            if (_uiParentTransform != null)
            {
                var prefab = default(CharacterEmotionColorUI);
                // The prefab lookup can throw; in that case the exception is swallowed and the
                // character simply has no emotion UI.
                try
                {
                    prefab = PrefabManager.GetPrefab<CharacterEmotionColorUI>("CharacterEmotionColor");
                }
                catch (Exception)
                {
                    // No theme UI
                }

                if (prefab != null)
                {
                    _characterEmotionUI = CharacterEmotionColorUI.Create(prefab, _uiParentTransform);
                }
            }
        }

        private void ProcessAssetProperty(IAssetProperty assetProperty)
        {
            // The order of checks matters: a property that matches more than one of these types is
            // handled by the first branch that matches.
            if (assetProperty is IAssetInputProperty)
            {
                ProcessAssetInputProperty(assetProperty as IAssetInputProperty);
            }
            else if (assetProperty is EmotionAssetProperty)
            {
                ProcessEmotionAssetProperty(assetProperty as EmotionAssetProperty);
            }
            else if (assetProperty is IValueInputAssetProperty<string>)
            {
                ProcessTextInputAssetProperty(assetProperty as IValueInputAssetProperty<string>);
            }
            else
            {
                Debug.LogWarning(string.Format("Invalid {0} in {1}", typeof(IAssetProperty), "ProcessAssetProperty"));
            }
        }

        private void ProcessAssetInputProperty(IAssetInputProperty assetInputProperty)
        {
            // The face input wins over an image input that has the same capability ID.
            if (_faceAssetInput != null && assetInputProperty.CapabilityID == _faceAssetInput.ID)
            {
                _faceAssetInput.SetAssetInputProperty(assetInputProperty);
            }
            else
            {
                if (_imageAssetInputsDictionary.ContainsKey(assetInputProperty.CapabilityID))
                {
                    var imageAssetInput = _imageAssetInputsDictionary[assetInputProperty.CapabilityID];
                    imageAssetInput.SetAssetInputProperty(assetInputProperty);
                }
                else
                {
                    Debug.LogWarning(string.Format("Invalid {0}: {1}", "CapabilityID", assetInputProperty.CapabilityID));
                }
            }
        }

        private void ProcessEmotionAssetProperty(EmotionAssetProperty emotionAssetProperty)
        {
            // The indexer overwrites, so if two properties share an ID the last one processed
            // wins, and entries are never removed.
            _emotionAssetPropertyToCapabilityIdMapping[emotionAssetProperty.ID] = emotionAssetProperty.CapabilityID;
        }

        private void ProcessTextInputAssetProperty(IValueInputAssetProperty<string> textInputAssetProperty)
        {
            // Only one text capability exists, so any other text property is logged and ignored.
            if (_displayNameInput != null && textInputAssetProperty.CapabilityID == _displayNameInput.ID)
            {
                _displayNameInput.SetAssetProperty(textInputAssetProperty);
            }
            else
            {
                Debug.LogWarning("Capability ID " + textInputAssetProperty.CapabilityID +
                                 " does not match display name text input, or input is null");
            }
        }

        private void UpdateSpriteRendererGroup()
        {
            // Change flip state of sprite renderers based on current values
            if (_baseRenderer != null)
            {
                // Applied only here, from Show, so a change to IsPlayer while the character is
                // visible shows on screen only at the next Show.
                _baseRenderer.flipX = _globalFlipX;
                _baseRenderer.flipY = _globalFlipY;
            }

            if (_hairRenderer != null)
            {
                _hairRenderer.flipX = _globalFlipX;
                _hairRenderer.flipY = _globalFlipY;
            }

            if (_outfitRenderer != null)
            {
                _outfitRenderer.flipX = _globalFlipX;
                _outfitRenderer.flipY = _globalFlipY;
            }
        }

        private void FaceAssetInput_AssetInstanceChanged()
        {
            // If the character is active, make sure to show the new face
            if (IsActive)
            {
                // Uses IsActive, not the old face's state, so a face swapped in while the
                // character is hidden stays hidden.
                _faceAssetInput.CurrentAssetInputInstance.Show(IsPlayer);
            }
            else
            {
                _faceAssetInput.CurrentAssetInputInstance.Hide();
            }
        }

        private void OnHideFinished()
        {
            // Runs after the out-transition. If Show was called again before the animation ended,
            // IsActive is true and the usage is kept.
            if (!IsActive)
            {
                UsageTracker.RemoveUser(this);
            }
        }

        #endregion


        #region Interfaces

        #region IAssetInstance: Members

        public bool IsActive { get; private set; }

        #endregion


        #region IAssetMetaInformationSource: Members

        public string AssetID { get; private set; }

        public string Name
        {
            get
            {
                // Prioritize display name based on property over default asset name
                if (_displayNameInput != null && !string.IsNullOrEmpty(_displayNameInput.CurrentValue))
                {
                    return _displayNameInput.CurrentValue;
                }
                else
                {
                    return _assetName;
                }
            }
        }

        #endregion


        #region ICharacterAssetInstance: Members

        public bool IsPlayer
        {
            get
            {
                // Backed by the horizontal flip flag, so the player flag and the mirroring are the
                // same value.
                return _globalFlipX;
            }
            set
            {
                _globalFlipX = value;
            }
        }

        public IEnumerable<IAssetProperty> AssetProperties { get; private set; }

        public IEnumerable<IAssetInputCapability> AssetInputs
        {
            get
            {
                return _assetInputs;
            }
        }

        public IAssetUsageTracker UsageTracker { get; private set; }

        public event Action<IAssetInstance> BecameDirty;

        public CharacterAvatar Avatar
        {
            get
            {
                return _avatar;
            }
            set
            {
                // Detaches the previous avatar before attaching the new one. Assigning the same
                // avatar again moves it to the end of AssetInputs, and assigning null only
                // detaches it.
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

        public RSG.IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties)
        {
            AssetID = assetID;
            _assetName = name;
            // Stored before processing, so AssetProperties reflects the new set even if processing
            // one property only logs a warning.
            AssetProperties = assetProperties;

            foreach (var assetProperty in AssetProperties)
            {
                ProcessAssetProperty(assetProperty);
            }

            // Initialization finished
            return RSG.Promise.Resolved();
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            // Processing adds to the existing state without clearing it, so emotion mappings and
            // input values from earlier properties stay in place unless overwritten.
            AssetProperties = assetProperties;

            foreach (var assetProperty in assetProperties)
            {
                ProcessAssetProperty(assetProperty);
            }
        }

        public void SetCharacterPlayableDirector(CharacterPlayableDirector characterPlayableDirector)
        {
            _characterPlayableDirector = characterPlayableDirector;
        }

        [ExposeMethodInEditor]
        public void Show()
        {
            // The IsActive guard makes repeated calls no-ops, so the tracker user and the
            // transition are added only once per hide/show cycle.
            if (IsActive)
            {
                return;
            }

            IsActive = true;
            UsageTracker.AddUser(this);

            UpdateSpriteRendererGroup();

            if (_faceAssetInput != null && _faceAssetInput.CurrentAssetInputInstance != null)
            {
                _faceAssetInput.CurrentAssetInputInstance.Show(IsPlayer);
            }

            if (_characterEmotionUI != null)
            {
                _characterEmotionUI.Enable();
            }

            var themeUi = _characterEmotionUI as ThemeUiElement;

            GameObject headSpriteObject = null;
            if (_faceAssetInput != null && _faceAssetInput.CurrentAssetInputInstance != null)
            {
                headSpriteObject = _faceAssetInput.CurrentAssetInputInstance.GameObject;
            }

            // The face and theme UI objects are passed as null when they are missing, so the
            // director animates only what exists.
            _characterPlayableDirector.PlayTransitionIn(IsPlayer, gameObject, headSpriteObject,
                themeUi != null ? themeUi.gameObject : null, null);
        }

        [ExposeMethodInEditor]
        public void Hide()
        {
            if (!IsActive)
            {
                return;
            }

            var themeUi = _characterEmotionUI as ThemeUiElement;

            GameObject headSpriteObject = null;
            if (_faceAssetInput != null && _faceAssetInput.CurrentAssetInputInstance != null)
            {
                headSpriteObject = _faceAssetInput.CurrentAssetInputInstance.GameObject;
            }

            // Last argument is a function to call after animation is called
            _characterPlayableDirector.PlayTransitionOut(IsPlayer, gameObject, headSpriteObject,
                themeUi != null ? themeUi.gameObject : null, OnHideFinished);

            // Set after the transition starts, so OnHideFinished sees false unless Show runs again
            // before the animation ends.
            IsActive = false;
        }

        public void SetParentTransform(Transform parentTransform)
        {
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

            // With worldPositionStays false the local transform is kept, and zeroing localPosition
            // places the character at the parent's origin.
            transform.SetParent(parentTransform, worldPositionStays: false);
            transform.localPosition = Vector3.zero;
        }

        #endregion


        #region IGraphicNovelCharacterAssetMetaInformationSource: Methods

        public IEnumerable<IAssetCapability> GetAssetCapabilities()
        {
            var assetCapabilities = new List<IAssetCapability>();
            // Capabilities are listed as image inputs, then face, then display name, then each
            // emotion supported by the face.
            assetCapabilities.AddRange(_imageAssetInputs);
            assetCapabilities.Add(_faceAssetInput);
            assetCapabilities.Add(_displayNameInput);

            // Add supported emotions
            assetCapabilities.AddRange(_faceAssetInput.SupportedEmotions);

            return assetCapabilities;
        }

        #endregion

        #region IGraphicNovelCharacter: Methods

        public void SetDirty()
        {
            // Notify listeners of a change
            if (BecameDirty != null)
            {
                // Passes this instance so that listeners shared by several assets can tell which
                // one changed.
                BecameDirty(this);
            }
        }

        public void SetEmotion(string emotionAssetPropertyID)
        {
            if (_faceAssetInput == null)
            {
                Debug.LogError(string.Format("Null {0} in {1}", "_faceAssetInput", GetType()));
                return;
            }

            var capabilityId = "";
            // Translates the property ID into a face capability ID. For example, if a processed
            // property mapped "p_happy" to "face_happy", SetEmotion("p_happy") sets "face_happy"
            // on the face.
            var foundSuccessStatusForEmotionAssetProperty = _emotionAssetPropertyToCapabilityIdMapping.TryGetValue(emotionAssetPropertyID, out capabilityId);
            // Fails and logs when no properties have been processed yet, or when the mapped
            // capability is not supported by the current face input.
            if (foundSuccessStatusForEmotionAssetProperty && _faceAssetInput.HasEmotionCapability(capabilityId))
            {
                _faceAssetInput.SetEmotion(capabilityId);

                if (_characterEmotionUI != null)
                {
                    // Mirrors the same capability ID on the emotion color UI, so the face and the
                    // indicator stay in step.
                    _characterEmotionUI.SetEmotion(capabilityId);
                }
            }
            else
            {
                Debug.LogError(string.Format("No emotion capability found for asset property: {0}", emotionAssetPropertyID));
            }
        }

        #endregion

        #endregion
    }
}
