// Stand-in for Unity's SpriteAtlas (outside code). The atlases' art is missing, so a loaded atlas is
// a blank placeholder of two blank frames, numbered "<atlas>_00" and "<atlas>_01" as frames are.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private List<Sprite> _sprites;

        public SpriteAtlas()
        {
        }

        public SpriteAtlas(params Sprite[] sprites)
        {
            _sprites = new List<Sprite>(sprites);
        }

        private List<Sprite> Sprites
        {
            get
            {
                if (_sprites == null)
                {
                    _sprites = new List<Sprite>();
                    for (int i = 0; i < 2; i++) _sprites.Add(new Sprite { name = name + "_" + i.ToString("00") });
                }
                return _sprites;
            }
        }

        public int spriteCount { get { return Sprites.Count; } }

        /// <summary>Fills the array with copies of the atlas's sprites, named "(Clone)" as Unity does.</summary>
        public int GetSprites(Sprite[] sprites)
        {
            int count = System.Math.Min(sprites.Length, Sprites.Count);
            for (int i = 0; i < count; i++) sprites[i] = Copy(Sprites[i]);
            return count;
        }

        private static Sprite Copy(Sprite sprite)
        {
            var copy = sprite.texture == null ? new Sprite() : Sprite.Create(sprite.texture, sprite.rect, sprite.pivot);
            copy.name = sprite.name + "(Clone)";
            return copy;
        }
    }
}
