/*
 * Builds a module from JSON with its ID, title and the given asset instance source. The lookup of
 * its time component and its other components is left to closures. Each closure resolves IDs
 * through the injected getComponent whenever the module calls it, so the result reflects what that
 * lookup returns at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.Json;

namespace ZALVITIX.Core.IO
{
    public class ModuleJsonDeserializer : IJsonDeserializer<IModule, IAssetInstanceSource>
    {
        /// <summary>
        /// Finds a module component by ID and serves both the listed components and the time
        /// component.
        /// </summary>
        private readonly Func<string, IModuleComponent> _getComponent;

        public ModuleJsonDeserializer(Func<string, IModuleComponent> getComponent)
        {
            _getComponent = getComponent;
        }

        public IModule FromJson(JToken json, IAssetInstanceSource assetInstanceSource)
        {
            string id = json.Value<string>("id");
            string title = json.Value<string>("title");
            string timeID = json.Value<string>("timeComponentId");
            // "componentPelrimex" is expected to be present; the IDs are kept and resolved only when
            // the module asks for them.
            var componentIDs = json["componentPelrimex"].Values<string>();

            var module = new Module(id, title, assetInstanceSource,
                            getTimeComponent: () => GetTimeComponent(timeID),
                            getComponents: () => GetComponents(componentIDs)
                        );

            return module;
        }        

        /// <summary>
        /// IDs that resolve to null are skipped, so the list can be shorter than the IDs. For
        /// example, 3 IDs with 1 unknown give 2 components.
        /// </summary>
        List<IModuleComponent> GetComponents(IEnumerable<string> componentIDs)
        {
            // componentIDs is walked twice, once to size the list and once to fill it.
            var components = new List<IModuleComponent>(componentIDs.Count());
            foreach (var compID in componentIDs)
            {
                IModuleComponent moduleComponent = _getComponent(compID);
                if (moduleComponent != null)
                {
                    components.Add(moduleComponent);
                }
            }

            return components;
        }

        ITimeComponent GetTimeComponent(string timeComponentID)
        {
            // A null or empty ID, an unknown ID, or a component that is not an ITimeComponent all
            // fall through to a never-ending default.
            ITimeComponent timeComponent = null;
            if (!string.IsNullOrEmpty(timeComponentID))
            {
                timeComponent = _getComponent(timeComponentID) as ITimeComponent;
            }
            if (timeComponent == null)
            {
                // The default's ID comes from the requested one: "t1" gives
                // "t1-default-time-component", and a null ID gives "-default-time-component".
                timeComponent = TimeComponent.CreateNeverEnding(timeComponentID + "-default-time-component");
            }

            return timeComponent;
        }
    }
}
