/*
 * Plays a phone call's messages in order by raising RequestDisplayMessageEvent for each available
 * one and invoking its trigger. Play starts or resumes the sequence and Continue advances it;
 * non-blocking messages chain into the next at once, while a blocking one stops the chain until
 * Continue is called. Past the last message the end trigger fires once, until Reset rewinds to the
 * start and re-arms it. Saving records the ID of the last shown message, and restoring makes the
 * next Play begin at that message again.
 */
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
    public class PhoneCallDialogueComponent : IGraphicNovelComponent
    {
        /// <summary>
        /// A null endTrigger is allowed and means nothing fires when the messages run out.
        /// </summary>
        public PhoneCallDialogueComponent(string id, ITrigger endTrigger)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            ID = id;
            _nextMessageIndex = 0;
            _resumeMessageIndex = 0;

            _endTrigger = endTrigger;
            _triggers = new List<ITrigger>();
            if (_endTrigger != null)
            {
                _triggers.Add(_endTrigger);
            }
            
            _messages = new List<IMessage>();
        }

        public IEnumerable<ITrigger> Triggers
        {
            get { return _triggers; }
        }

        public string ID { get; private set; }

        #region Events

        public event Action<IMessage> RequestDisplayMessageEvent;

        #endregion

        /// <summary>
        /// Starts initialization of every message added so far at once and returns one promise that
        /// resolves once all of theirs resolve.
        /// </summary>
        public IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            var promises = new List<IPromise>(_messages.Count);
            foreach (var message in _messages)
            {
                promises.Add(message.InitializeAsync(assetInstanceSource));
            }

            return RSG.Promise.All(promises);
        }

        #region Messages

        public void AddMessage(IMessage message)
        {
            _messages.Add(message);
            if (message.Trigger != null)
            {
                _triggers.Add(message.Trigger);
            }
        }

        #endregion

        public void SetResumeMessageIndex(int messageIndex)
        {
            _resumeMessageIndex = messageIndex;
        }

        public void SetResumeMessageID(string messageID)
        {
            // FindIndex gives -1 for an unknown ID. Play ignores values not above 0, so an unknown
            // ID, like the first message's ID, leaves playback at the current index.
            _resumeMessageIndex = _messages.FindIndex((m) => m.ID == messageID);
        }

        public void Play()
        {
            // The resume index is used once and then cleared. Example: after restoring to index 2,
            // Play shows message 2 and later calls carry on from 3.
            if (_resumeMessageIndex > 0)
            {
                _nextMessageIndex = _resumeMessageIndex;
                _resumeMessageIndex = 0;
            }

            ShowNextMessage();
        }

        public void Continue()
        {
            ShowNextMessage();
        }

        public void Reset()
        {
            _nextMessageIndex = 0;
            _hasReachedEnd = false;
        }

        public ISaveStateItem GetSaveState()
        {
            // The next index already points past the message just shown. Example: after showing
            // messages 0 to 2 it is 3, so message 2's ID is saved and restoring replays it.
            var currentMessageIndex = _nextMessageIndex <= 0 ? 0 : _nextMessageIndex - 1;
            var messageId = _messages[currentMessageIndex].ID;

            var saveState = new GraphicNovelComponentSaveState
            {
                SavedEntityID = ID,
                CurrentMessageID = messageId
            };

            return saveState;
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            var gnSaveState = saveState as GraphicNovelComponentSaveState;
            // A save of another type or for another component ID is logged and ignored.
            if (gnSaveState == null || gnSaveState.SavedEntityID != this.ID)
            {
                UnityEngine.Debug.LogError("Invalid " + typeof(GraphicNovelComponentSaveState));
                return;
            }

            this.SetResumeMessageID(gnSaveState.CurrentMessageID);
        }

        #region Implementation Details

        private void ShowNextMessage()
        {
            if (_nextMessageIndex < _messages.Count)
            {
                // The index advances before the message is shown, so the recursion below and later
                // Continue calls move on rather than repeat it.
                var nextMessage = _messages[_nextMessageIndex++];
                if (nextMessage.IsAvailable)
                {
                    ShowMessage(nextMessage);
                }
                else
                {
                    // Unavailable messages are skipped by recursing straight to the next one,
                    // which may reach the end.
                    ShowNextMessage();
                }
            }
            else if (!_hasReachedEnd)
            {
                OnEndMessages();
            }
        }

        private void ShowMessage(IMessage message)
        {
            if (this.RequestDisplayMessageEvent != null)
            {
                this.RequestDisplayMessageEvent(message);
            }

            if (message.Trigger != null)
            {
                message.Trigger.Invoke(); // Could be custom component with functionality, or blocking trigger which can pause/resume conversation
            }

            // A run of non-blocking messages is shown within one call, stopping at a blocking
            // message or the end.
            if (!message.IsBlockingMessage)
            {
                ShowNextMessage();
            }
        }

        private void OnEndMessages()
        {
            if (_hasReachedEnd)
            {
                // Don't invoke trigger more than once for end of messages
                return;
            }

            _hasReachedEnd = true;
            if (_endTrigger != null)
            {
                _endTrigger.Invoke();
            }
        }

        #endregion

        #region Fields

        private readonly List<IMessage> _messages;
        private readonly List<ITrigger> _triggers;
        private readonly ITrigger _endTrigger;

        private int _nextMessageIndex;
        private int _resumeMessageIndex;
        private bool _hasReachedEnd;

        #endregion
    }
}
