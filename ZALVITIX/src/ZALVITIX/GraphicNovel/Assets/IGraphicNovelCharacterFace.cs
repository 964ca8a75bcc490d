/*
 * Declares a character face asset instance that switches emotions, shows or hides itself, attaches
 * under a transform, and exposes its game object and current sprite.
 */
using ZALVITIX.Core.Assets;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public interface IGraphicNovelCharacterFace : IAssetInstance
    {
        /// <summary>
        /// When the flag is omitted, animated is false.
        /// </summary>
        void SetEmotion( string name, bool animated = false );
        void Show( bool isPlayer = false );
        void Hide();
        void SetParentTransform( Transform parentTransform );

        GameObject GameObject { get; }
        Sprite CurrentSprite { get; }
    }
}
