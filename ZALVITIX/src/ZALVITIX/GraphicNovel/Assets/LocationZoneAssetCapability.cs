/*
 * Serializable named zone whose position is read from and written to a scene transform.
 */
using ZALVITIX.Core.Assets;
using System;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    [Serializable]
    public class LocationZoneAssetCapability : IAssetCapability
    {
        [SerializeField]
        private string _capabilityID;

        [SerializeField]
        private string _zoneName;

        [SerializeField]
        private Transform _targetTransform;

        public string ID => _capabilityID;

        public string Name => _zoneName;

        public string Type => "zone";

        /// <summary>
        /// Setting TargetPosition moves the referenced transform itself, so anything else using
        /// that transform sees the new position.
        /// </summary>
        public Vector3 TargetPosition
        {
            get => _targetTransform.position;
            set { _targetTransform.position = value; }
        }
    }
}
