/*
 * Turns one offer JSON object into an Offer, copying its ID, default flag, type, purchase counts,
 * product ID and the list of currency amounts. The icon entry becomes a GameSparksImageLoader
 * built from the injected request sender and cache reader and writer, which the deserializer only
 * passes through. ReadDownloadCode cuts the icon value down to the part after its last slash.
 */
using Newtonsoft.Json;
using System;
using ZALVITIX.Mobile.GameSparks;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovelClient.Data;
using System.Collections.Generic;
using ZALVITIX.Mobile.AdminBackend;

namespace ZALVITIX.GraphicNovelClient.IO
{
    public class OfferJsonDeserializer : IJsonDeserializer<Offer>
    {
        private readonly IRemoteApiRequestSender _requestSender;
        private readonly IDownloadableCacheReader _downloadableCacheReader;
        private readonly IDownloadableCacheWriter _downloadableCacheWriter;

        public OfferJsonDeserializer(
            IRemoteApiRequestSender requestSender,
            IDownloadableCacheReader downloadableCacheReader,
            IDownloadableCacheWriter downloadableCacheWriter)
        {
            _requestSender = requestSender;
            _downloadableCacheReader = downloadableCacheReader;
            _downloadableCacheWriter = downloadableCacheWriter;
        }

        public Offer FromJson(JToken json)
        {
            var offer = new Offer();
            offer.ID = json.Value<string>("id");
            offer.IsDefault = json.Value<bool>("isDefault");

            var currenciesArray = json.Value<JArray>("currencies");
            var currencies = new List<IngameCurrency>();

            // Each element of the currencies array is read as an amount and a code, so the offer
            // JSON is expected to carry that array.
            foreach (var element in currenciesArray)
            {
                var currency = new IngameCurrency();
                currency.Amount = element.Value<int>("amount");
                currency.Code = element.Value<string>("code");

                currencies.Add(currency);
            }
            offer.Currencies = new List<IngameCurrency>(currencies);

            offer.IconImageLoader = new GameSparksImageLoader(
                _requestSender,
                _downloadableCacheReader,
                _downloadableCacheWriter,
                ReadDownloadCode(json.Value<string>("icon")));
            offer.Type = json.Value<string>("type");
            // Read as int? rather than int, so the offer can hold no value for the purchase limit.
            offer.QuantityCanPurchase = json.Value<int?>("maxQuantity");
            offer.AmountPurchased = json.Value<int>("purchased");
            offer.ProductId = json.Value<string>("googleProductId");
            return offer;
        }

        /// <summary>
        /// Example traces: "shop/icons/gem" gives "gem", "gem" with no slash comes back whole,
        /// "shop/" gives an empty string, and null or empty input is returned as is.
        /// </summary>
        private string ReadDownloadCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return code;
            }

            var downloadCode = code.LastIndexOf('/');
            return downloadCode < 0 ? code : code.Substring(downloadCode + 1);
        }
    }
}
