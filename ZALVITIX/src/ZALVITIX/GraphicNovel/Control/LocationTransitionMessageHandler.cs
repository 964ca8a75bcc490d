/*
 * Turns location transition messages into calls to the location controller's
 * StartLocationTransition and reports every other message as unhandled. A message with a null
 * transition still counts as handled, because the controller returns early on null.
 */
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Assets;
using ComponentLocationTransition = ZALVITIX.Core.Assets.ILocationTransition;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Control
{
    public class LocationTransitionMessageHandler : IMessageHandler
    {
        public LocationTransitionMessageHandler(LocationController locationController)
        {
            _locationController = locationController;
        }

        #region IMessageHandler Implementation

        public bool TryHandleMessage(IMessage message, bool reverse = false)
        {
            if (!(message is LocationTransitionMessage))
            {
                return false;
            }

            var locationTransitionMessage = message as LocationTransitionMessage;
            _locationController.StartLocationTransition(locationTransitionMessage.Transition);

            return true;
        }
        
        #endregion

        #region Fields

        private LocationController _locationController;

        #endregion
    }
}
