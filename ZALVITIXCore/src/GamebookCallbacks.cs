/*
 * Central hub for the events the gamebook raises: loading, dialog audio, location changes,
 * feedback application, playback, ticks, node and episode flow, and module start and end. Each
 * event has a matching Invoke method that raises it through a null-conditional call, so raising an
 * event with no subscribers does nothing. If a subscriber throws, the remaining handlers are
 * skipped and the exception reaches the invoker.
 */
using ZALVITIX.Core.Nodes;
using System;
using ZALVITIX.Core.Events;
using UnityEngine;
using Object = System.Object;
using String = System.String;
using ZALVITIX.Core.Modules;

namespace ZALVITIX.Core
{
	public class GamebookCallbacks
	{
        public event Action<string> OnDialogAudioFileLoad;
        internal void Invoke_OnDialogAudioFileLoad(string ev)
        {
            OnDialogAudioFileLoad?.Invoke(ev);
        }

        public event Action<LoadingProgress> OnLoadingProgress;
        internal void Invoke_LoadingProgress(LoadingProgress ev)
        {
            OnLoadingProgress?.Invoke(ev);
        }

        public event Action<LocationChangedEvent> OnLocationChangedEvent;
        internal void Invoke_LocationChangedEvent(LocationChangedEvent ev)
        {
            OnLocationChangedEvent?.Invoke(ev);
        }

        /// <summary>
        /// Raised after a feedback is applied, carrying the marker and whether its value changed.
        /// </summary>
        public event Action<FeedbackEventData> OnApplyFeedback;
        internal void Invoke_OnApplyFeedback(FeedbackEventData data)
        {
            OnApplyFeedback?.Invoke(data);
        }

        public event Action<GameObject> OnInstantiated;
        internal void Invoke_OnInstantiated(GameObject ev)
        {
            OnInstantiated?.Invoke(ev);
        }

        public event Action<string> OnStop;
        internal void Invoke_OnStop(string ev)
        {
            OnStop?.Invoke(ev);
        }

        public event Action<bool> OnPlay;
        internal void Invoke_OnPlay(bool ev)
        {
            OnPlay?.Invoke(ev);
        }

        public event Action<int> OnGameTimeChange;
        internal void Invoke_OnGameTimeChange(int ev)
        {
            OnGameTimeChange?.Invoke(ev);
        }

        public event Action OnNodeFinished;
        internal void Invoke_OnNodeFinished()
        {
            OnNodeFinished?.Invoke();
        }

        /// <summary>
        /// A replaceable function rather than an event, so assigning it overwrites any earlier
        /// function. By default it reports that the episode is not finished.
        /// </summary>
        public Func<bool> IsEpisodeFinished = () => false;
        public event Action OnEpisodeFinished;
        internal void Invoke_OnEpisodeFinished()
        {
            OnEpisodeFinished?.Invoke();
        }

        /// <summary>
        /// Carries a tick number together with a bool flag.
        /// </summary>
        public event Action<int, bool> OnSetTick;
        internal void Invoke_OnSetTick(int tick, bool value)
        {
            OnSetTick?.Invoke(tick, value);
        }

        public event Action<int> OnJumpToTick;
        internal void Invoke_OnJumpToTick(int ev)
        {
            OnJumpToTick?.Invoke(ev);
        }

        public event Action OnNodeInitialized;
        internal void Invoke_OnNodeInitialized()
        {
            OnNodeInitialized?.Invoke();
        }

        public event Action<INode> OnNodeChanged;
        internal void Invoke_OnNodeChanged(INode ev)
        {
            OnNodeChanged?.Invoke(ev);
        }

        public event Action<String> OnRequestNewNode;
        internal void Invoke_OnRequestNewNode(String ev)
        {
            OnRequestNewNode?.Invoke(ev);
        }

        public event Action<IModule> OnStartModule;
        /// <summary>
        /// Public, unlike the internal invokers above, so code outside the assembly can raise
        /// module start and end.
        /// </summary>
        public void Invoke_OnStartModule(IModule ev)
        {
            OnStartModule?.Invoke(ev);
        }

        public event Action<IModule> OnEndModule;
        public void Invoke_OnEndModule(IModule ev)
        {
            OnEndModule?.Invoke(ev);
        }

    }
}
