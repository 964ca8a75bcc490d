/*
 * Routes messages from the active graphic-novel component to every registered handler and logger.
 * StartListening subscribes to the component's display requests and remembers the component so
 * Continue can advance it; StopListening unsubscribes and forgets it. ShowMessage can also be
 * called directly, and it sends each message through all handlers, then all loggers, then
 * ShowMessageEvent.
 */
using System;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Components;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Control
{

    public class GraphicNovelMessageController : BaseModuleComponentListener<GraphicNovelComponent>
    {
        public event Action<IMessage> ShowMessageEvent;

        public GraphicNovelMessageController()
        {
            _messageHandlers = new System.Collections.Generic.List<IMessageHandler>();
            _messageLoggers = new System.Collections.Generic.List<IMessageLogger>();
        }

        #region MessageComponentController

        protected override void StartListening(GraphicNovelComponent component)
        {
            component.RequestDisplayMessageEvent += OnRequestDisplayMessage;
            _currentComponent = component;
        }

        protected override void StopListening(GraphicNovelComponent component)
        {
            component.RequestDisplayMessageEvent -= OnRequestDisplayMessage;
            _currentComponent = null;
        }

        #endregion

        public void RegisterMessageHandler(IMessageHandler messageHandler)
        {
            // A handler that is already registered is ignored, so each handler is called once per
            // message, in the order it was registered.
            if (!_messageHandlers.Contains(messageHandler))
            {
                _messageHandlers.Add(messageHandler);
            }
        }

        public void RegisterMessageLogger(IMessageLogger messageLogger)
        {
            if (!_messageLoggers.Contains(messageLogger))
            {
                _messageLoggers.Add(messageLogger);
            }
        }

        public void ShowMessage(IMessage message, bool reverse = false)
        {
            // Every handler sees every message. The return value is ignored, so one handler
            // handling a message does not stop the next. For example, if both are registered, an
            // image message also reaches the character handler, which hides the current character.
            foreach (var handler in _messageHandlers)
            {
                handler.TryHandleMessage(message, reverse);
            }

            LogDisplayedMessage(message);

            if (ShowMessageEvent != null)
            {
                this.ShowMessageEvent(message);
            }
        }

        #region Public API

        public void Continue()
        {
            if (_currentComponent != null)
            {
                _currentComponent.Continue();
            }
        }

        public void Reset()
        {
            if (_currentComponent != null)
            {
                // Clears the remembered component, so Continue does nothing until StartListening
                // runs again.
                base.StopListening(_currentComponent);
                _currentComponent = null;
            }
        }

        #endregion

        #region Implementation Details

        private void OnRequestDisplayMessage(IMessage message)
        {
            this.ShowMessage(message);
        }

        private void LogDisplayedMessage(IMessage message)
        {
            foreach (var logger in _messageLoggers)
            {
                logger.LogMessage(message);
            }
        }

        #endregion

        #region Fields

        private System.Collections.Generic.List<IMessageHandler> _messageHandlers;
        private System.Collections.Generic.List<IMessageLogger> _messageLoggers;

        /// <summary>
        /// Only one component is tracked, so listening to a second component replaces the first.
        /// </summary>
        private IGraphicNovelComponent _currentComponent;

        #endregion

    }
}
