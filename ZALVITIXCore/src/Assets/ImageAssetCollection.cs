/*
 * A ScriptableObject that holds a serialized list of sprites and a name-to-sprite dictionary built
 * from it for lookup by sprite name. The dictionary is rebuilt on enable, on inspector validation
 * and after AddSprites. HasSprite also builds it when it has not been built yet. Null entries in
 * the list are skipped during the rebuild, and GetSprite by index reads the list directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    [ExecuteInEditMode]
    [CreateAssetMenu(fileName = "ImageAssetCollection", menuName = "Gamebook/Image Asset Collection")]
    public class ImageAssetCollection : ScriptableObject, IImageAssetCollectionMetaInformationSource
    {
        [SerializeField] private List<Sprite> _sprites;

        private Dictionary<string, Sprite> _spriteSlotDictionary;

        public IEnumerable<Sprite> Sprites => _sprites;

        public void OnEnable()
        {
            Rebuild();
        }

        public void OnValidate()
        {
            Rebuild();
        }

        public void ClearSprites()
        {
            // The list and the dictionary are cleared together, so name lookups match the emptied
            // list without a rebuild.
            _sprites?.Clear();
            _spriteSlotDictionary?.Clear();
        }

        public void AddSprites(IEnumerable<Sprite> sprites)
        {
            if (_sprites == null)
            {
                _sprites = new List<Sprite>();
            }

            _sprites.AddRange(sprites);

            Rebuild();
        }

        public Sprite GetSprite(string name)
        {
            if (!HasSprite(name))
            {
                Debug.LogError($"No sprite found with name: {name}");
                return null;
            }

            return _spriteSlotDictionary[name];
        }

        public Sprite GetSprite(int index)
        {
            return _sprites[index];
        }

        public bool HasSprite(string name)
        {
            if (_spriteSlotDictionary == null)
            {
                Rebuild();
            }

            if (string.IsNullOrEmpty(name))
            {
                Debug.LogError($"Empty {nameof(name)} in {GetType()}.{nameof(HasSprite)}()");
                return false;
            }

            return _spriteSlotDictionary.ContainsKey(name);
        }

        private void Rebuild()
        {
            if (_sprites != null)
            {
                _spriteSlotDictionary = new Dictionary<string, Sprite>();

                foreach (var sprite in _sprites)
                {
                    if (sprite != null)
                    {
                        // Dictionary.Add throws when two sprites share a name, so sprite names in
                        // the list must be unique.
                        _spriteSlotDictionary.Add(sprite.name, sprite);
                    }
                }
            }
        }
    }
}
