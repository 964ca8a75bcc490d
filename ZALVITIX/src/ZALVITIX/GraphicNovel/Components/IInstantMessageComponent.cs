/*
 * Declares a messenger component with the same roles as the graphic novel component, plus a
 * background image. Messages go in through AddMessage and out through RequestDisplayMessageEvent,
 * and SetBackgroundImageEvent announces the image that BackgroundImage exposes.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.SaveState;
using System;

namespace ZALVITIX.GraphicNovel.Components
{
    /// <summary>
    /// Interface for the Instant Message Component
    /// </summary>
    public interface IInstantMessageComponent : IModuleComponent, IPlayable, IResettable, ITriggerComponent, IAssetDependentInitializable, ISaveable, ILoadable, IIDIdentified<string>
    {
        event Action<IMessage> RequestDisplayMessageEvent;
        event Action<IImageAssetInstance> SetBackgroundImageEvent;

        IImageAssetInstance BackgroundImage { get; }

        void AddMessage( IMessage message );
        void Continue();
    }
}
