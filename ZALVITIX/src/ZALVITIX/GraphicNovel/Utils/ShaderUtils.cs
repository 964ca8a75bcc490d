/*
 * Writes the texture-space rectangle of a sprite into its material's _AtlasPosition vector, for
 * either a SpriteRenderer or a UI Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovel.Utils
{
    public static class ShaderUtils
    {
        public static void SetSpritelocalAtlasPosition(SpriteRenderer spriteRenderer)
        {
            // A null renderer is skipped silently; only a missing sprite logs a warning.
            if (spriteRenderer != null)
            {
                var sprite = spriteRenderer.sprite;
                if (sprite != null)
                {
                    // Packs the rect as (x, y, width, height) in texture pixels; e.g. a 64x32
                    // sprite at (128, 0) gives (128, 0, 64, 32).
                    var atlasPosition = new Vector4(sprite.textureRect.position.x, sprite.textureRect.position.y, sprite.textureRect.size.x, sprite.textureRect.size.y);

                    spriteRenderer.material.SetVector("_AtlasPosition", atlasPosition);
                }
                else
                    Debug.LogWarning(("SpriteRenderer: " + spriteRenderer.name + " has no sprite assigned, skipping setting AtlasPosition!"), spriteRenderer);
            }
        }

        public static void SetSpritelocalAtlasPosition(Image image)
        {
            // Same rules as the SpriteRenderer overload, with the Image as the warning's log
            // context.
            if (image != null)
            {
                var sprite = image.sprite;
                if (sprite != null)
                {
                    var atlasPosition = new Vector4(sprite.textureRect.position.x, sprite.textureRect.position.y, sprite.textureRect.size.x, sprite.textureRect.size.y);

                    image.material.SetVector("_AtlasPosition", atlasPosition);
                }
                else
                    Debug.LogWarning(("Image: " + image.name + " has no sprite assigned, skipping setting AtlasPosition!"), image);
            }
        }
    }
}
