using System;
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.SaveState;
using RSG;

namespace ZALVITIX.GraphicNovel.Components
{
    /// <summary>
    /// A component that displays one or more GraphicNovelMessage messages in a dialogue screen.
    /// </summary>
    public class GraphicNovelComponent : IGraphicNovelComponent
    {
        /// <summary>
        /// Messages play in insertion order; an index into this list is the position used by resume
        /// and save state.
        /// </summary>
        private readonly List<IMessage> _messages;
        private readonly List<ITrigger> _triggers;
        private readonly ITrigger _endTrigger;

        /// <summary>
        /// Index of the message to show next; after a message is shown it points one past it.
        /// </summary>
        private int _nextMessageIndex;
        /// <summary>
        /// Only values above zero take effect on Play, so zero and the -1 from an unmatched ID both
        /// start from the current position.
        /// </summary>
        private int _resumeMessageIndex;
        /// <summary>
        /// Guards the end trigger so it fires once per run until Reset clears it.
        /// </summary>
        private bool _hasReachedEnd;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicNovelComponent"/> class.
        /// </summary>
        /// <param name="id">The identifier for this dialog.</param>
        /// <param name="endTrigger">An optional trigger to invoke when there are no messages left.</param>
        public GraphicNovelComponent(string id, ITrigger endTrigger = null)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            ID = id;

            _nextMessageIndex = 0;
            _resumeMessageIndex = 0;
            _endTrigger = endTrigger;

            _triggers = new List<ITrigger>();
            // The end trigger is listed first so it sits with the message triggers exposed through
            // Triggers.
            if (_endTrigger != null)
            {
                _triggers.Add(_endTrigger);
            }

            _messages = new List<IMessage>();
        }

        #region IModuleComponent Implementation

        public IEnumerable<ITrigger> Triggers
        {
            get
            {
                return _triggers;
            }
        }

        #endregion

        #region IIDObject

        public string ID { get; private set; }

        #endregion

        #region IGraphicNovelComponent Implementation

        /// <summary>
        /// Occurs when the GraphicNovelComponent wants a message to be displayed.
        /// </summary>
        public event Action<IMessage> RequestDisplayMessageEvent;

        /// <summary>
        /// All messages start loading at once; the returned promise resolves when every one has
        /// finished and rejects if any one fails.
        /// </summary>
        public IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            // create and wait for all tasks
            var initMessageTasks = new List<IPromise>(_messages.Count);
            foreach (var message in _messages)
            {
                initMessageTasks.Add(message.InitializeAsync(assetInstanceSource));
            }

            return Promise.All(initMessageTasks);
        }

        /// <summary>
        /// Adds a message to the dialog.
        /// </summary>
        /// <param name="message">The <see cref="IMessage"/> to add.</param>
        public void AddMessage(IMessage message)
        {
            _messages.Add(message);
            // Message triggers are collected as messages are added, so Triggers only covers
            // messages added so far.
            if (message.Trigger != null)
            {
                _triggers.Add(message.Trigger);
            }
        }

        /// <summary>
        /// Sets the index of the message at which the component should resume when it gets played.
        /// </summary>
        /// <param name="messageIndex">Index of the message.</param>
        public void SetResumeMessageIndex(int messageIndex)
        {
            _resumeMessageIndex = messageIndex;
        }

        /// <summary>
        /// Sets the ID of the message at which the component should resume when it gets played.
        /// </summary>
        /// <param name="messageID">Message ID.</param>
        public void SetResumeMessageID(string messageID)
        {
            // FindIndex returns -1 when no message has this ID, which Play then ignores and the
            // component keeps its current position.
            _resumeMessageIndex = _messages.FindIndex(m => m.ID == messageID);
        }

        /// <summary>
        /// Starts the dialog.
        /// </summary>
        public void Play()
        {
            // The resume index is consumed once, so a later Play after Reset starts from the
            // beginning.
            if (_resumeMessageIndex > 0)
            {
                _nextMessageIndex = _resumeMessageIndex;
                _resumeMessageIndex = 0;
            }

            ShowNextMessage();
        }

        /// <summary>
        /// Advances to the next message, or completes the dialog if no messages remain.
        /// </summary>
        public void Continue()
        {
            ShowNextMessage();
        }

        /// <summary>
        /// Resets the dialog back to its initial state.
        /// </summary>
        public void Reset()
        {
            _nextMessageIndex = 0;
            _hasReachedEnd = false;
        }

        #endregion

        #region ISaveable Implementation

        /// <summary>
        /// Saves the ID of the message shown last, e.g. with _nextMessageIndex 3 it saves message
        /// 2; before anything is shown it saves message 0.
        /// </summary>
        public ISaveStateItem GetSaveState()
        {
            // Get current message ID
            int currentMessageIndex = _nextMessageIndex <= 0 ? 0 : _nextMessageIndex - 1;
            // Throws when no messages have been added, since index 0 does not exist.
            string currentMessageID = _messages[currentMessageIndex].ID;

            return new GraphicNovelComponentSaveState
            {
                SavedEntityID = ID,
                CurrentMessageID = currentMessageID
            };
        }

        #endregion

        #region ILoadable Implementation

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            var graphicNovelComponentSaveState = saveState as GraphicNovelComponentSaveState;

            if (graphicNovelComponentSaveState == null ||
                graphicNovelComponentSaveState.SavedEntityID != ID)
            {
                UnityEngine.Debug.LogError("Invalid " + typeof(GraphicNovelComponentSaveState));
                return;
            }

            // Restoring sets the resume point to the saved message itself, so Play shows that
            // message again rather than the one after it.
            SetResumeMessageID(graphicNovelComponentSaveState.CurrentMessageID);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Invokes the RequestDisplayMessageEvent event on the next message to be shown.
        /// </summary>
        private void ShowNextMessage()
        {
            if (_nextMessageIndex < _messages.Count)
            {
                // The index advances before the message is shown, so triggers and handlers that
                // call Continue move on to the following message.
                IMessage message = _messages[_nextMessageIndex++];
                if (message.IsAvailable)
                {
                    ShowMessage(message);
                }
                else
                {
                    // Unavailable messages are skipped by recursion; a long run of them deepens
                    // the call stack by one frame each.
                    ShowNextMessage();
                }
            }
            else
            {
                if (!_hasReachedEnd)
                {
                    OnEndMessages();
                }
            }
        }

        private void ShowMessage(IMessage message)
        {
            // The display event fires before the trigger, so handlers see the message before its
            // side effects run.
            if (RequestDisplayMessageEvent != null)
            {
                RequestDisplayMessageEvent(message);
            }

            if (message.Trigger != null)
            {
                message.Trigger.Invoke();
            }

            // Non-blocking messages chain straight into the next, so several can be shown in one
            // call; blocking ones wait for Continue.
            if (!message.IsBlockingMessage)
            {
                ShowNextMessage();
            }
        }

        private void OnEndMessages()
        {
            if (_hasReachedEnd)
            {
                return;
            }
            _hasReachedEnd = true;
            if (_endTrigger != null)
            {
                _endTrigger.Invoke();
            }
        }

        #endregion
    }
}
