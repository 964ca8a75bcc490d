/*
 * Fetches the full offer list from the remote API and turns the response into a timestamped offer
 * collection for the cached collection base class. The request goes out through the injected
 * factory and sender, and the promise is resolved inside the response callback with the parsed
 * collection. During parsing, the raw response JSON is cached before any offer is read.
 */
using System.Collections.Generic;
using ZALVITIX.Core.IO;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Core.Utils;
using RSG;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.GraphicNovelClient.Data
{
    public class RemoteOfferSource : CachedCollectionSourceBase<Offer>
    {
        private readonly IRemoteApiRequestFactory _requestFactory;
        private readonly IRemoteApiRequestSender _requestSender;

        public RemoteOfferSource(IRemoteApiRequestFactory requestFactory, IRemoteApiRequestSender requestSender, IJsonDeserializer<Offer> offerDeserializer, string offerShopJsonCachePath) : base(offerDeserializer, offerShopJsonCachePath)
        {
            _requestFactory = requestFactory;
            _requestSender = requestSender;
        }

        protected override void SendRemoteRequestWithPromise(Promise<TimestampedCollection<Offer>> promise)
        {
            var request = _requestFactory.CreateGetAllOffersRequest();
            _requestSender.Send(request, response =>
            {
                var parsedCollection = ReadCollectionFromResponseJson(response.JsonString);
                promise.Resolve(parsedCollection);
            });
        }

        protected override TimestampedCollection<Offer> GetTimestampCollectionFromResponseJson(JToken responseJson)
        {
            var offers = new List<Offer>();

            CacheDataJson(responseJson);

            var offersJsonArray = responseJson.Value<JArray>("offers");
            // A response without an offers array yields an empty collection rather than failing.
            if (offersJsonArray != null)
            {
                foreach (var offerJson in offersJsonArray)
                {
                    var offer = _itemDeserializer.FromJson(offerJson);
                    // Entries the deserializer returns as null are dropped, so the list can be
                    // shorter than the array.
                    if (offer != null)
                    {
                        offers.Add(offer);
                    }
                }
            }

            // The timestamp field holds Unix epoch milliseconds and is converted with
            // Timestamp.FromEpochMs.
            var timestampUnixMs = responseJson.Value<long>("timestamp");

            return new TimestampedCollection<Offer>
            {
                Collection = offers,
                Timestamp = Timestamp.FromEpochMs(timestampUnixMs)
            };
        }
    }
}
