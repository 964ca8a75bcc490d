/*
 * Holds store configuration parsed from a JSON document: signup currency, key generation time and
 * soft cap, book store mutations and premium tiers. At construction it loads whichever of the
 * persistent-data copy and the streaming-assets copy has the higher metadata version.
 * UpdateAllProperties(string) parses new JSON, applies it through the private JToken overload and
 * writes the indented result to persistent data, so that copy can be chosen on a later start if
 * its version is higher. UpdatedProperties listeners are told only after an update runs to the
 * end.
 */
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Data.CurrencyGeneration;
using RSG;
using System.Collections.Generic;
using System;
using System.IO;
using MutationObject = ZALVITIX.Mobile.AdminBackend.MutationObject;

namespace ZALVITIX.GraphicNovelClient.Data
{
    public class StoreProperties : ICurrencyGenerationProperties
    {
        public const string JsonFileName = "StoreProperties.json";

        /// <summary>
        /// Indented text of the last imported JSON; it is what gets saved and what ToString
        /// returns.
        /// </summary>
        private string _lastJsonImport = string.Empty;
        private Dictionary<string, PremiumTier> _premiumTiers;

        public BookStoreMutations BookStoreMutations { get; private set; }

        public int InitialKeys { get; private set; }
        public int InitialDiamonds { get; private set; }
        public double LengthOfTimeInSecondsToGeneratedCurrency { get; private set; }
        public int CurrencyGenerationSoftCap { get; private set; }

        public event Action<ICurrencyGenerationProperties> UpdatedProperties;

        public StoreProperties()
        {
            _premiumTiers = new Dictionary<string, PremiumTier>();
            // A JToken argument binds to the private overload, so loading at construction does not
            // write the file back. If the chosen copy is null, that overload returns at once and
            // all properties keep their default values.
            UpdateAllProperties(GetStorePropertiesJson());
        }

        public void UpdateAllProperties(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                UnityEngine.Debug.LogError($"Empty JSON string in {GetType()}");
                return;
            }
            var jsonToken = JObject.Parse(json);
            if (jsonToken == null)
            {
                UnityEngine.Debug.LogError($"Unable to parse JSON in {GetType()}");
                return;
            }
            UpdateAllProperties((JToken)jsonToken);
            // Runs after parsing, and because the text is stored before the Wallet check, JSON
            // missing a Wallet node is still saved.
            SaveAllProperties(_lastJsonImport);
        }

        private void UpdateAllProperties(JToken storePropertiesJson)
        {
            if (storePropertiesJson == null)
            {
                return;
            }

            // Stored before any field checks, so the text is kept even when the update stops early
            // below.
            _lastJsonImport = storePropertiesJson.ToString(Formatting.Indented);

            var walletNode = storePropertiesJson.Value<JObject>("Wallet");
            if(walletNode == null)
            {
                // Without a Wallet node nothing else is read, earlier values stay and
                // UpdatedProperties is not raised.
                return;
            }

            InitialKeys = walletNode.Value<int>("SignupKeys");
            InitialDiamonds = walletNode.Value<int>("SignupDiamonds");

            // Key Generation
            LengthOfTimeInSecondsToGeneratedCurrency = walletNode.Value<double>("KeyGenerationTime");
            CurrencyGenerationSoftCap = walletNode.Value<int>("KeySoftCap");

            var storeNode = storePropertiesJson.Value<JObject>("Book");

            var muttations = storeNode.Value<JArray>("EventModifiers");

            // Book Store Mutations
            BookStoreMutations = new BookStoreMutations();

            foreach (var mutationToken in muttations)
            {
                var mutation = ReadMutationObjectJson(mutationToken);

                // Names are matched exactly; unknown names are ignored and a repeated name keeps
                // the later entry.
                if (mutation.EventDescriptor == "StartChapterCost")
                {
                    BookStoreMutations.StartChapterCost = mutation;
                }
                else if (mutation.EventDescriptor == "RestartChapterCost")
                {
                    BookStoreMutations.RestartChapterCost = mutation;
                }
                else if (mutation.EventDescriptor == "StartBookCost")
                {
                    BookStoreMutations.StartBookCost = mutation;
                }
                else if (mutation.EventDescriptor == "RestartBookCost")
                {
                    BookStoreMutations.RestartBookCost = mutation;
                }
                else if (mutation.EventDescriptor == "FinishChapterFirstTimeBonus")
                {
                    BookStoreMutations.FinishChapterFirstTimeBonus = mutation;
                }
            }

            // Premium Tiers
            _premiumTiers.Clear();
            var vaultsJson = storePropertiesJson["Premium"] as JObject;
            foreach (var vaultJson in vaultsJson)
            {
                _premiumTiers.Add(vaultJson.Key, ReadPremiumTierFromJson(vaultJson.Key, vaultJson.Value));
            }

            // Update other controllers
            UpdatedProperties?.Invoke(this);
        }

        public PremiumTier GetPremiumTier(string tierId)
        {
            // Null, empty or unknown IDs all give null rather than throwing.
            if (!string.IsNullOrEmpty(tierId) && _premiumTiers.TryGetValue(tierId, out var tier))
            {
                return tier;
            }

            return null;
        }

        public override string ToString()
        {
            return _lastJsonImport;
        }

        #region Read/Write

        private JToken GetStorePropertiesJson()
        {
            var jsonStreamingAssets = GetStreamingAssetsJson();
            var jsonPersistentData = GetPersistentDataJson();
            int versionStreamingAssets = ReadStorePropertiesVersion(jsonStreamingAssets);
            int versionPersistentData = ReadStorePropertiesVersion(jsonPersistentData);

            // The persistent copy is chosen only with a strictly higher version, e.g. persistent 3
            // over bundled 2; on a tie, including when neither has a version, the streaming-assets
            // copy is used.
            return versionPersistentData > versionStreamingAssets ? jsonPersistentData : jsonStreamingAssets;
        }

        private JToken GetPersistentDataJson()
        {
            var filePath = Path.Combine(UnityEngine.Application.persistentDataPath, JsonFileName);

            if (File.Exists(filePath))
            {
                string value = File.ReadAllText(filePath);
                // An empty or whitespace-only file counts as no data.
                if(!string.IsNullOrWhiteSpace(value))
                {
                    return JToken.Parse(value);
                }
            }

            return null;
        }

        private JToken GetStreamingAssetsJson()
        {
            string value = StreamingAssetsReader.ReadFileString(JsonFileName);
            if (!string.IsNullOrWhiteSpace(value))
            {
                return JToken.Parse(value);
            }

            return null;
        }

        private void SaveAllProperties(string jsonString)
        {
            // Blank text is never written, so an empty import cannot wipe the saved file.
            if(string.IsNullOrWhiteSpace(jsonString))
            {
                return;
            }

            var filePath = Path.Combine(UnityEngine.Application.persistentDataPath, JsonFileName);
            File.WriteAllText(filePath, jsonString);
        }

        #endregion

        #region Deserializers

        private MutationObject ReadMutationObjectJson(JToken json)
        {
            // The JSON name field becomes EventDescriptor, which UpdateAllProperties matches
            // against the known mutation names.
            return new MutationObject
            {
                EventDescriptor = json.Value<string>("name"),
                Amount = json.Value<int>("amount"),
                Modifier = json.Value<string>("modifier"),
                Currency = json.Value<string>("currency")
            };
        }

        private PremiumTier ReadPremiumTierFromJson(string id, JToken json)
        {
            // The tier ID comes from the property key under Premium, not from a field inside the
            // tier.
            return new PremiumTier
            {
                ID = id,
                Name = json.Value<string>("name"),
                Cost = json.Value<int>("cost"),
                Currency = json.Value<string>("currency")
            };
        }

        private int ReadStorePropertiesVersion(JToken json)
        {
            if(json != null)
            {
                var metaData = json.Value<JObject>("metadata");
                if (metaData != null)
                {
                    int version = metaData.Value<int>("version");
                    return version;
                }
            }

            // Null JSON or missing metadata counts as version 0.
            return 0;
        }

        #endregion
    }
}
