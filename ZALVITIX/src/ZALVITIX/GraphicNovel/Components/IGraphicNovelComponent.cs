/*
 * Declares the graphic novel component, which combines playback, reset, triggers, asset-dependent
 * setup, save and load, and a string ID. Messages go in through AddMessage and out through
 * RequestDisplayMessageEvent, and the resume position is set by index or by message ID.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.SaveState;

namespace ZALVITIX.GraphicNovel.Components
{
    /// <summary>
    /// Interface for the Graphic Novel Component
    /// </summary>
    public interface IGraphicNovelComponent : IModuleComponent, IPlayable, IResettable, ITriggerComponent, IAssetDependentInitializable, ISaveable, ILoadable, IIDIdentified<string>
    {
        event Action<IMessage> RequestDisplayMessageEvent;

        void AddMessage( IMessage message );

        void SetResumeMessageIndex( int messageIndex );
        void SetResumeMessageID( string messageID );
        void Continue();
    }
}
