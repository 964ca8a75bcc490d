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
    public class InstantMessageComponent : IInstantMessageComponent
    {
        private readonly List<IMessage> _messages;
        private readonly List<ITrigger> _triggers;
        private readonly ITrigger _endTrigger;
        /// <summary>
        /// May be null; no background image is then loaded.
        /// </summary>
        private readonly Func<string> _getBackgroundImageID;

        private int _nextMessageIndex;
        private int _resumeMessageIndex;
        private bool _hasReachedEnd;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstantMessageComponent"/> class.
        /// </summary>
        /// <param name="id">The identifier for this dialog.</param>
        /// <param name="getBackgroundImageID">An optional callback returning the asset ID of the background image.</param>
        /// <param name="endTrigger">An optional trigger to invoke when there are no messages left.</param>
        public InstantMessageComponent(string id, Func<string> getBackgroundImageID, ITrigger endTrigger = null)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            ID = id;

            _getBackgroundImageID = getBackgroundImageID;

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

        #region IModuleComponent Implementation

        public IEnumerable<ITrigger> Triggers
        {
            get
            {
                return _triggers;
            }
        }

        #endregion

        #region IInstantMessageComponent implementation

        /// <summary>
        /// Occurs when the InstantMessageComponent wants a message to be displayed.
        /// </summary>
        public event Action<IMessage> RequestDisplayMessageEvent;
        
        #region IIDObject

        public string ID { get; private set; }

        #endregion

        public IImageAssetInstance BackgroundImage { get; private set; }

        /// <summary>
        /// Occurs when the <see cref="InstantMessageComponent"/> wants the current background to be changed.
        /// </summary>
        public event Action<IImageAssetInstance> SetBackgroundImageEvent;

        /// <summary>
        /// Message loads start before the background; the background is awaited first, then all
        /// message loads together.
        /// </summary>
        public IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            // create and wait for all tasks
            var initMessageTasks = new List<IPromise>(_messages.Count);
            foreach (var message in _messages)
            {
                initMessageTasks.Add(message.InitializeAsync(assetInstanceSource));
            }

            // If the background load fails, the message promises are not waited on and the
            // returned promise rejects.
            return InitBackgroundImageAsync(assetInstanceSource).Then(()=>
            {
                return Promise.All(initMessageTasks);
            });
        }

        private IPromise InitBackgroundImageAsync(IAssetInstanceSource assetInstanceSource)
        {
            // get assetID
            string imageID = _getBackgroundImageID != null ? _getBackgroundImageID() : null;

            // early out: if we already have a background image instance, then do nothing
            // early out: if we don't know the background image ID
            if (BackgroundImage != null ||
                String.IsNullOrWhiteSpace(imageID))
            {
                return Promise.Resolved();
            }

            // otherwise, request the image
            return assetInstanceSource.GetInstanceAsync(imageID)
                .Then((assetInstance) =>
                {
                    SetBackgroundImageAssetInstance(assetInstance);
                    return;
                });
        }

        /// <summary>
        /// Adds a message to the component.
        /// </summary>
        /// <param name="message">The <see cref="IMessage"/> to add.</param>
        public void AddMessage(IMessage message)
        {
            _messages.Add(message);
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
            // FindIndex returns -1 for an unknown ID, which Play ignores.
            _resumeMessageIndex = _messages.FindIndex(m => m.ID == messageID);
        }

        /// <summary>
        /// Starts the dialog.
        /// </summary>
        public void Play()
        {
            // Resume index above zero only; it is cleared after use so a replay starts at the
            // current position.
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
            _hasReachedEnd= false;
        }

        #endregion

        #region ISaveable Implementation

        /// <summary>
        /// Saves the last shown message, e.g. _nextMessageIndex 3 saves message 2; throws if there
        /// are no messages.
        /// </summary>
        public ISaveStateItem GetSaveState()
        {
            // Get current message ID
            int currentMessageIndex = _nextMessageIndex <= 0 ? 0 : _nextMessageIndex - 1;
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

            // Play resumes by showing the saved message again.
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
                // Advanced before showing so Continue from within handlers moves forward.
                IMessage message = _messages[_nextMessageIndex++];
                if (message.IsAvailable)
                {
                    ShowMessage(message);
                }
                else
                {
                    // Skips unavailable messages by recursion, one stack frame each.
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
            if (RequestDisplayMessageEvent != null)
            {
                RequestDisplayMessageEvent(message);
            }

            if (message.Trigger != null)
            {
                message.Trigger.Invoke();
            }

            // Non-blocking messages chain into the next without waiting for Continue.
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
        
        private void SetBackgroundImageAssetInstance(IAssetInstance assetInstance)
        {
            // Instances that are not images are ignored, leaving BackgroundImage null so a later
            // initialization retries.
            if (assetInstance is IImageAssetInstance)
            {
                BackgroundImage = assetInstance as IImageAssetInstance;
                if( SetBackgroundImageEvent != null )
                {
                    SetBackgroundImageEvent(BackgroundImage);
                }
            }
        }

        #endregion
    }
}
