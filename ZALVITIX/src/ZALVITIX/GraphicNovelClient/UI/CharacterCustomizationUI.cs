/*
 * Draws a layered character preview from four sprites (base body, face, outfit, hair), each on its
 * own Image, and tints all layers together. The character overload takes its sprites from a
 * CharacterSpriteExtractor. The sprite overload first reinitializes child soft masks and computes
 * one shared scale factor. It then places each sprite at native size with its pivot taken from the
 * sprite, and shrinks each by that factor. SetTintColor fades all four Images in one coroutine,
 * stopping any earlier fade.
 */
using ZALVITIX.GraphicNovel.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class CharacterCustomizationUI : MonoBehaviour
    { 
        [SerializeField] private RectTransform _parent = null;
        [SerializeField] private Image _basebodyImage = null;
        [SerializeField] private Image _faceImage = null;
        [SerializeField] private Image _outfitImage = null;
        [SerializeField] private Image _hairImage = null;

        private Coroutine _colorTransition = null;
        /// <summary>
        /// Set by each DrawCharacter call and read by SetSprite, so it must be computed before any
        /// layer is placed.
        /// </summary>
        private float scaling = 1;

        public void DrawCharacter(GraphicNovel.Assets.IGraphicNovelCharacter character)
        {
            var spriteExtractor = new CharacterSpriteExtractor(character);

            DrawCharacter(spriteExtractor.BodySprite, spriteExtractor.FaceSprite, spriteExtractor.OutfitSprite, spriteExtractor.HairSprite);
        }
         
        public void DrawCharacter(Sprite baseBody, Sprite face, Sprite outfit, Sprite hair)
        {
            // Body and outfit are required because the scale comes from their widths; a missing
            // face or hair only hides that layer.
            if(baseBody == null || outfit == null)
            {
                Debug.LogErrorFormat($"Invalid character sprites in {GetType()}.{nameof(DrawCharacter)}()");
                return;
            }

            InitMaskScripts();

            // Example: parent width 300, body texture 600 px wide, outfit 500 px gives widest 600
            // and scaling 0.5, so every layer is halved and the layers stay aligned with each
            // other.
            float widestSpriteWidth = baseBody.textureRect.width > outfit.textureRect.width ? baseBody.textureRect.width : outfit.textureRect.width;
            scaling = _parent.rect.width / widestSpriteWidth;

            if (baseBody != null)
            {
                SetSprite(baseBody, _basebodyImage);
                _basebodyImage.enabled = true;
            }
            else
            {
                _basebodyImage.enabled = false;
                Debug.LogError("CharacterCustomizationUI missing BaseBody Sprite!", this);
            }

            if (face != null)
            {
                SetSprite(face, _faceImage);
                _faceImage.enabled = true;
            }
            else
            {
                _faceImage.enabled = false;
                Debug.LogError("CharacterCustomizationUI missing Face Sprite!", this);
            }

            if (outfit != null)
            {
                SetSprite(outfit, _outfitImage);
                _outfitImage.enabled = true;
            }
            else
            {
                _outfitImage.enabled = false;
                Debug.LogError("CharacterCustomizationUI missing Outfit Sprite!", this);
            }

            if(hair != null)
            {
                SetSprite(hair, _hairImage);
                _hairImage.enabled = true;
            }
            else
            {
                _hairImage.enabled = false;
                Debug.LogError("CharacterCustomizationUI missing Hair Sprite!", this);
            }
        }

        public void SetTintColor(Color tintColor)
        {
            if (_colorTransition != null)
            {
                StopCoroutine(_colorTransition);
            }

            _colorTransition = StartCoroutine(AnimationCoroutines.ChangeColor(new Image[] { _basebodyImage, _faceImage, _hairImage, _outfitImage }, tintColor, 100f));
        }

        private void SetSprite(Sprite sprite, Image image)
        {
            image.sprite = sprite;
            image.preserveAspect = true;
            // After SetNativeSize the size is the sprite's pixel size divided by pixelsPerUnit, so
            // multiplying back gives the size in sprite pixels.
            image.SetNativeSize();

            var imageSize = image.rectTransform.sizeDelta * image.pixelsPerUnit;
	
            // Sprite.pivot is in pixels, so dividing by that size gives the normalized pivot: a
            // 400×800 sprite with pivot (200, 0) gets pivot (0.5, 0), and the layers line up on
            // the sprites' own anchor points.
            image.rectTransform.pivot = new Vector2(sprite.pivot.x / imageSize.x, sprite.pivot.y / imageSize.y);
            // Scaling after the pivot is set leaves the normalized pivot valid at the smaller
            // size.
            image.rectTransform.sizeDelta *= scaling;
        }

        private void InitMaskScripts()
        {
            SoftMaskScript[] masks = GetComponentsInChildren<SoftMaskScript>();

            foreach(SoftMaskScript mask in masks)
            {
                mask.Init();
            }
        }
    }
}
