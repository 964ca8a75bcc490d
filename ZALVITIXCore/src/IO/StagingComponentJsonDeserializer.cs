/*
 * Builds a StagingComponent from its id and the "instances" array. Each instance becomes an
 * AssetInstanceData pairing the instance's own "id" with the "assetId" of the asset it refers to.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class StagingComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
    {
        public IModuleComponent FromJson(JToken json)
        {
            string id = json.Value<string>("id");
            List<AssetInstanceData> instances = new List<AssetInstanceData>();
            // "instances" is required; assets are referenced only by ID and are not resolved here.
            var instancesJsonArray = json["instances"];
            foreach (var instanceJson in instancesJsonArray)
            {
                instances.Add(new AssetInstanceData
                {
                    AssetID = instanceJson.Value<string>("assetId"),
                    AssetInstanceID = instanceJson.Value<string>("id"),
                });
            }
            var component = new StagingComponent(id, instances);
            return component;
        }
    }
}
