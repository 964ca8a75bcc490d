using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.UI;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    /// <summary>
    /// A character that is a part of the graphic novel.
    /// </summary>
    public interface IGraphicNovelCharacter : ICharacterAssetInstance, IAssetInputCapable
    {
        CharacterAvatar Avatar { get; set; }

        void Show();
        void Hide();
        void SetParentTransform( Transform parentTransform );

        /// <summary>
        /// Takes an emotion asset property ID. IGraphicNovelCharacterFace.SetEmotion takes a name
        /// and an optional animated flag instead.
        /// </summary>
        void SetEmotion( string emotionAssetPropertyID );
        void SetCharacterPlayableDirector( CharacterPlayableDirector characterPlayableDirector );
    }
}
