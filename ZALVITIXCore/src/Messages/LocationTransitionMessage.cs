/*
 * Non-blocking message that moves to another location through a given transition object.
 * InitializeAsync resolves the end location's asset ID from a delegate, loads the instance and
 * writes it into the transition's EndLocation. The transition passed to the constructor is
 * therefore changed in place and is complete only after initialization.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using RSG;
using UnityEngine;
using UnityEngine.Serialization;

namespace ZALVITIX.Core.Messages
{
    public class LocationTransitionMessage : BaseMessage
    {
        private Func<string> _getEndLocationAssetID;
        public override bool IsBlockingMessage => false;
        public ILocationTransition Transition { get; private set; }

        public LocationTransitionMessage(string id, Func<string> getEndLocationAssetID, ILocationTransition transition, ITrigger trigger = null) : base(id, trigger)
        {
            _getEndLocationAssetID = getEndLocationAssetID;
            Transition = transition;
        }

        public override IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            return assetInstanceSource.GetInstanceAsync(_getEndLocationAssetID()).Then(instance => SetEndLocationAssetInstance(instance));
        }

        private void SetEndLocationAssetInstance(IAssetInstance assetInstance)
        {
            // A non-location instance leaves EndLocation untouched and logs an error, with the ID
            // recomputed from the delegate.
            ILocationAssetInstance locationInstance = assetInstance as ILocationAssetInstance;
            if (locationInstance != null)
            {
                Transition.EndLocation = locationInstance;
            }
            else
            {
                Debug.LogError($"{GetType()} could not find a location for asset ID {_getEndLocationAssetID()}");
            }
        }
    }
}
