/*
 * Serializable record of one emotion capability: an ID used for lookup and the emotion state name
 * it stands for.
 */
using ZALVITIX.Core.Assets;
using System;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    [Serializable]
    public class EmotionAssetCapability : IAssetCapability
    {
        #region fields

        [SerializeField]
        private string _capabilityID;

        [SerializeField]
        private string _emotionStateName;

        #endregion

        #region properties

        public string ID { get => _capabilityID; set => _capabilityID = value; }

        public string Name { get => _emotionStateName; set => _emotionStateName = value; }

        public string Type => "emotion";

        #endregion

        #region overrides

        /// <summary>
        /// Equality and the hash code use only ID, so two entries with the same ID but different
        /// names count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as EmotionAssetCapability;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        #endregion
    }
} 
