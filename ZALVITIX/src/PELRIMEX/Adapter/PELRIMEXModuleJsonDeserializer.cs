using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Modules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELRIMEX.Adapter
{
    /// <summary>
    ///     Deserializes a module from json.
    /// </summary>
    /// <seealso cref="ZALVITIX.Core.IO.IJsonDeserializer{T, W}" />
    public class PELRIMEXModuleJsonDeserializer : IJsonDeserializer<IModule, IAssetInstanceSource>
    {
        readonly Func<string, IModuleComponent> _getComponent;

        /// <summary>
        ///     Initializes a new instance of the <see cref="PELRIMEXModuleJsonDeserializer" /> class.
        /// </summary>
        /// <param name="getComponent">Call back for getting a component.</param>
        public PELRIMEXModuleJsonDeserializer(Func<string, IModuleComponent> getComponent)
        {
            _getComponent = getComponent;
        }

        /// <summary>
        ///     Creates a <see cref="IModule" /> from the specified json.
        /// </summary>
        /// <param name="json">The json.</param>
        /// <param name="assetInstanceSource">The asset instance source.</param>
        /// <returns>
        ///     <see cref="IModule" />
        /// </returns>
        public IModule FromJson(JToken json, IAssetInstanceSource assetInstanceSource)
        {
            // Missing keys yield null; a null id makes the PELRIMEXModule constructor throw, while a
            // missing componentPelrimex makes the indexer return null and the Values call fail.
            var id = json.Value<string>("id");
            var title = json.Value<string>("title");
            var timeID = json.Value<string>("timeComponentId");
            var componentIDs = json["componentPelrimex"].Values<string>();
            var stagingID = json.Value<string>("stagingComponentId");
            var module = new PELRIMEXModule(
                id,
                title,
                assetInstanceSource,
                () => GetTimeComponent(timeID), () => GetComponents(componentIDs),
                stagingID);

            return module;
        }

        /// <summary>
        ///     Gets the time component.
        /// </summary>
        /// <param name="timeComponentID">The time component identifier.</param>
        ITimeComponent GetTimeComponent(string timeComponentID)
        {
            ITimeComponent timeComponent = null;

            // A null or empty id, an unknown id, or a component that is not an ITimeComponent all
            // fall back to a never-ending time component.
            if( string.IsNullOrEmpty(timeComponentID) == false )
            {
                timeComponent = _getComponent(timeComponentID) as ITimeComponent;
            }

            if( timeComponent == null )
            {
                // With a null or empty id the name is just "-default-time-component", so several
                // such defaults can share one name.
                timeComponent = TimeComponent.CreateNeverEnding(timeComponentID + "-default-time-component");
            }

            return timeComponent;
        }

        /// <summary>
        ///     Gets the components.
        /// </summary>
        /// <param name="componentIDs">The component IDs.</param>
        List<IModuleComponent> GetComponents(IEnumerable<string> componentIDs)
        {
            // The sequence is enumerated twice, once to count and once to iterate. IDs that
            // resolve to null are dropped silently, so the list can be shorter than the id list or
            // empty.
            var components = new List<IModuleComponent>(componentIDs.Count());
            foreach( var componentID in componentIDs)
            {
                var component = _getComponent(componentID);
                if( component == null)
                {
                    continue;
                }
                components.Add(component);
            }

            return components;
        }
    }
}
