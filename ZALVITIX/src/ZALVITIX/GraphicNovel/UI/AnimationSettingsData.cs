/*
 * Editor-created asset of character playable data and UI animation timing values, exposed through
 * read-only properties so runtime code can read but not change them.
 */
using UnityEngine;
using ZALVITIX.GraphicNovel.Assets;

namespace ZALVITIX.GraphicNovel.UI
{
    [CreateAssetMenu(fileName = "AnimationSettingsData", menuName = "Ui Theme/Animation Settings Data")]
    public class AnimationSettingsData : ScriptableObject
    {
        [SerializeField]
        [Header("Character Animations")]
        private CharacterPlayableData _characterPlayableData;

        /// <summary>
        /// No initializer, so a newly created asset starts with a zero delay until it is set in the
        /// inspector.
        /// </summary>
        [SerializeField]
        private float _confirmButtonFadeDelay;

        [SerializeField]
        [Header("Ui Animation Settings")]
        [Tooltip("Speed: Character per Ms")]
        private float _textAnimationSpeed = 7f;

        /// <summary>
        /// These initializers apply only to newly created assets; values already saved in an
        /// existing asset override them.
        /// </summary>
        [SerializeField]
        private float _textMessageLayoutDurationMs = 15;

        [SerializeField]
        private float _textMessageLayoutDelay = 0.2f;

        [SerializeField]
        private float _confirmButtonFadeDuration = 200;

        public CharacterPlayableData CharacterPlayableData {
            get { return _characterPlayableData; }
        }

        public float TextAnimationSpeed
        {
            get { return _textAnimationSpeed; }
        }

        public float TextMessageLayoutDurationMs
        {
            get { return _textMessageLayoutDurationMs; }
        }

        public float TextMessageLayoutDelay
        {
            get { return _textMessageLayoutDelay; }
        }

        public float ConfirmButtonFadeDuration
        {
            get { return _confirmButtonFadeDuration; }
        }

        public float ConfirmButtonFadeDelay
        {
            get { return _confirmButtonFadeDelay; }
        }
    }
}
