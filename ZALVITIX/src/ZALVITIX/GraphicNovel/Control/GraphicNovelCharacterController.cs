/*
 * Tracks the single character currently on screen and moves characters into place. ShowCharacter
 * hides the previous character when a different one is shown, parents the new one under the player
 * or non-player container from Settings, and shows it. HideCurrentCharacter hides the character
 * without forgetting it, and Reset forgets it without hiding.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Messages;
using ZALVITIX.GraphicNovel.Options;
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Control
{
    public class GraphicNovelCharacterController
    {
        public IGraphicNovelCharacter CurrentCharacter
        {
            get { return _currentCharacter; }
        }

        public GraphicNovelCharacterController(Settings settings, CharacterPlayableDirector characterPlayableDirector)
        {
            if (settings == null)
            {
                throw new NullReferenceException("settings");
            }

            _characterPlayableDirector = characterPlayableDirector;
            _playerCharacterContainer = settings.PlayerCharacterContainer;
            _nonPlayerCharacterContainer = settings.NonPlayerCharacterContainer;
        }

        #region Public API

        public void ShowCharacter(IGraphicNovelCharacter character)
        {
            character.SetCharacterPlayableDirector(_characterPlayableDirector);
            // Showing the same character again skips the hide and only reparents and shows it.
            if (_currentCharacter != null && _currentCharacter != character)
            {
                HideCurrentCharacter();
            }

            _currentCharacter = character;
            var containerTransform = character.IsPlayer
                ? _playerCharacterContainer
                : _nonPlayerCharacterContainer;
            character.SetParentTransform(containerTransform);
            character.Show();
        }

        /// <summary>
        /// The reference is kept after hiding, so a later ShowCharacter of a different character
        /// calls Hide on this one again.
        /// </summary>
        public void HideCurrentCharacter()
        {
            if (_currentCharacter != null)
            {
                _currentCharacter.Hide();
            }
        }
        
        public void Reset()
        {
            // Only drops the reference. A character that is still visible stays visible, and the
            // next ShowCharacter will not hide it.
            _currentCharacter = null;
        }

        #endregion

        #region Subobjects

        [Serializable]
        public class Settings
        {
            public Transform PlayerCharacterContainer;
            public Transform NonPlayerCharacterContainer;
        }

        #endregion

        #region Fields

        private Transform _playerCharacterContainer;
        private Transform _nonPlayerCharacterContainer;

        private CharacterPlayableDirector _characterPlayableDirector;

        private IGraphicNovelCharacter _currentCharacter;

        #endregion
    }
}
