/*
 * Settings asset for character enter and exit timelines. It holds separate transition-in and
 * transition-out playables for the player and for other characters, and the timing of emotion
 * color changes. It also holds the stream names that CharacterPlayableDirector matches against
 * timeline outputs to bind the character, face and emotion UI objects.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Playables;

namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    [CreateAssetMenu(fileName = "CharacterPlayableData", menuName = "Playables/CharacterPlayableData")]
    public class CharacterPlayableData : ScriptableObject
    {
        [SerializeField, Header("Playable Assets")]
        private PlayableAsset _playerTransitionIn;
        [SerializeField] private PlayableAsset _playerTransitionOut;
        [SerializeField] private PlayableAsset _npcTransitionIn;
        [SerializeField] private PlayableAsset _npcTransitionOut;
        [SerializeField, Header("Emotion Animation Settings")]
        private float _emotionColorDuration;
        [SerializeField] private float _emotionColorDelay;

        [SerializeField, Header("Bindings")]
        private string _characterStreamName = "CharacterGameObject";
        [SerializeField] private string _emotionUiStreamName = "EmotionUiGameObject";
        [SerializeField] private string _faceAssetStreamName = "FaceAsset";

		public string CharacterStreamName { get { return _characterStreamName; } }
		public string FaceAssetStreamName { get { return _faceAssetStreamName; } }
		public string EmotionUiStreamName { get { return _emotionUiStreamName; } }
		public float EmotionColorDuration { get { return _emotionColorDuration; } }
		public float EmotionColorDelay { get { return _emotionColorDelay; } }
		
        public PlayableAsset GetTransitionIn(bool isPlayer)
        {
            // isPlayer selects the player asset, otherwise the asset for other characters. An
            // unassigned slot returns null, which CharacterPlayableDirector logs as missing.
            return isPlayer ? _playerTransitionIn : _npcTransitionIn;
        }
	
        public PlayableAsset GetTransitionOut(bool isPlayer)
        {
            return isPlayer ? _playerTransitionOut : _npcTransitionOut;
        }
    }
}
