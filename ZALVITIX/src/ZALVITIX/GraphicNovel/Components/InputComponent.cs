using System;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;

namespace ZALVITIX.GraphicNovel.Components
{
    /// <summary>
    /// A MarkerInputRequest specifies that the InputComponent is requesting the value of a marker to be set, with a certain message
    /// </summary>
    public class MarkerInputRequest
    {
        /// <summary>
        /// The marker to require input on
        /// </summary>
        public IMarker Marker;

        /// <summary>
        /// The message to be displayed near the marker
        /// </summary>
        public string MessageText;

        /// <summary>
        /// Yield the marker & message request to the inputComponent, so it knows the marker has been set
        /// </summary>
        public Action InputReceivedCallback;
    }

    /// <summary>
    /// A GraphicNovelComponent which requires the player to input a value for a series of markers
    /// </summary>
    public class InputComponent : IInputComponent
    {
        /// <summary>
        /// a callback to retrieve the message text to display to the player
        /// </summary>
        private readonly Func<string> _getLocalizedText;

        /// <summary>
        /// A list of the relevant marker IDs, to identify them when setting them
        /// </summary>
        private readonly List<string> _targetMarkerIds;

        /// <summary>
        /// A table of marker statuses (i.e. whether or not they have been set yet), by index
        /// </summary>
        private readonly bool[] _markerInputStatuses;

        /// <summary>
        /// Trigger invoked when all markers have been set to a value
        /// </summary>
        private readonly ITrigger _endTrigger;

        /// <summary>
        /// A callback to look up a marker by its ID
        /// </summary>
        private readonly Func<string, IMarker> _getMarker;

        public event Action<MarkerInputRequest> RequestingInput;

        /// <summary>
        /// The marker count is fixed here; the status table is sized to it and never grows.
        /// </summary>
        public InputComponent(string id, Func<string> getLocalizedText, IEnumerable<string> targetMarkerIds, ITrigger endTrigger, System.Func<string, IMarker> getMarker)
        {
            ID = id;
            _getLocalizedText = getLocalizedText;
            _targetMarkerIds = new List<string>(targetMarkerIds);
            _markerInputStatuses = new bool[_targetMarkerIds.Count];

            // endTrigger is stored without a null check, so it is required; a null would fail when
            // all markers are set.
            Triggers = new List<ITrigger>(1) {endTrigger};
            _endTrigger = endTrigger;
            _getMarker = getMarker;
        }

        public string ID { get; private set; }
        public string Text => _getLocalizedText();

        public IEnumerable<ITrigger> Triggers { get; private set; }

        /// <summary>
        /// Begin requesting input from the player
        /// </summary>
        public void Play()
        {
            FireInputRequests();
        }

        /// <summary>
        /// Resets the internal state of this component.
        /// </summary>
        public void Reset()
        {
            ResetMarkerInputStatuses();
        }

        /// <summary>
        /// Resets all of the markers back into an 'unset' state
        /// </summary>
        private void ResetMarkerInputStatuses()
        {
            for (int i = 0; i < _targetMarkerIds.Count; i++)
            {
                _markerInputStatuses[i] = false;
            }
        }

        /// <summary>
        /// Fire the input requests for all of the markers that this component is targeting
        /// </summary>
        private void FireInputRequests()
        {
            ResetMarkerInputStatuses();
            for (int markerIndex = 0; markerIndex < _targetMarkerIds.Count; markerIndex++)
            {
                var marker = _getMarker(_targetMarkerIds[markerIndex]);
                // Copy taken per iteration so each callback reports its own marker index.
                var markerIndexCopy = markerIndex;
                MarkerInputRequest request = new MarkerInputRequest()
                {
                    Marker = marker,
                    MessageText = Text,
                    InputReceivedCallback = () =>
                    {
                        OnInputReceived(markerIndexCopy);
                    }
                };
                // Handlers receive requests in marker order and may call the callback immediately;
                // statuses are reset first so such calls count.
                OnRequestingInput(request);
            }
        }

        private void OnRequestingInput(MarkerInputRequest request)
        {
            if (RequestingInput != null)
            {
                RequestingInput(request);
            }
        }

        /// <summary>
        /// Callback for when a value has been input for one of the markers
        /// </summary>
        /// <param name="markerIndex">The index of the marker that was just set</param>
        private void OnInputReceived(int markerIndex)
        {
            // Calling a callback more than once is harmless, but every call after all are set
            // fires the end trigger again.
            _markerInputStatuses[markerIndex] = true;
            // With no target markers no request is sent, so the end trigger never fires.
            if (AreAllMarkersSet())
            {
                InvokeEndTrigger();
            }
        }

        private void InvokeEndTrigger()
        {
            _endTrigger.Invoke();
        }

        private bool AreAllMarkersSet()
        {
            foreach (var status in _markerInputStatuses)
            {
                if (!status)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
