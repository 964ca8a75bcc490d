/*
 * A selectable customization choice that overrides some properties of a staged asset with constant
 * asset inputs. The constructor copies the property-to-asset pairs. InitializeAsync fetches the
 * customized instance from staging and stores it in AssetInstance. It then rewrites a copy of the
 * instance's properties, turning each property with a matching pair into a
 * ConstantAssetInputProperty, writes the list back and asks staging to refresh inputs.
 * Availability comes from the required trigger, and premium status from an optional tier delegate.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Options
{
    public class CustomizationOption : ICustomizationOption
    {
        /// <summary>
        /// Pairs one asset property ID with the asset ID that property should be bound to.
        /// </summary>
        public struct AssetInputValue
        {
            public string AssetPropertyID;
            public string AssetID;
        }

        private readonly Func<string> _getLocalizedConfirmText;
        private readonly Func<PremiumTier> _getPremiumTier;
        private readonly List<AssetInputValue> _assetInputValues;

        public CustomizationOption(string id, ITrigger trigger,
            IEnumerable<AssetInputValue> assetInputValues,
            Func<string> getLocalizedConfirmText,
            Func<PremiumTier> getPremiumTier = null)
        {
            ID = id;
            if (trigger == null)
            {
                // The trigger is required because IsAvailable reads it without a null check.
                throw new ArgumentNullException("trigger");
            }
            Trigger = trigger;
            // The pairs are copied into a new list, so later changes to the caller's collection do
            // not affect this option.
            _assetInputValues = new List<AssetInputValue>(assetInputValues);
            _getLocalizedConfirmText = getLocalizedConfirmText;
            _getPremiumTier = getPremiumTier;
        }

        public string ID { get; private set; }

        public ITrigger Trigger { get; private set; }

        public bool IsAvailable
        {
            get { return Trigger.IsAvailable; }
        }

        public bool IsPremium
        {
            // The option is premium exactly when the tier delegate exists and returns a non-null
            // tier. The delegate is invoked on each read.
            get { return PremiumTier != null; }
        }

        public PremiumTier PremiumTier
        {
            get { return _getPremiumTier == null ? null : _getPremiumTier(); }
        }

        public IAssetInstance AssetInstance { get; private set; }

        public string ConfirmText
        {
            // Without a confirm-text delegate this is the empty string, not null.
            get { return (_getLocalizedConfirmText != null) ? _getLocalizedConfirmText() : string.Empty; }
        }

        public IPromise InitializeAsync(string customizedAssetID, IStaging staging)
        {
            // The order matters: the instance is stored first because the configuration step reads
            // AssetInstance.
            return staging.GetInstanceAsync(customizedAssetID)
                .Then(instance => SetCustomizedAssetInstance(instance))
                .Then(() => ConfigureCustomizedAssetInstanceAsync(AssetInstance, staging));
        }

        private void SetCustomizedAssetInstance(IAssetInstance assetInstance)
        {
            if (assetInstance == null)
            {
                Debug.LogErrorFormat("Null asset instance in {0}", GetType());
                return;
            }
            AssetInstance = assetInstance;
        }

        private IPromise ConfigureCustomizedAssetInstanceAsync(IAssetInstance assetInstance, IStaging staging)
        {
            // This works on a copy of the property list and writes the whole list back with
            // UpdateAssetProperties before staging refreshes the inputs.
            var assetProperties = new List<IAssetProperty>(assetInstance.AssetProperties);
            ConfigureAssetProperties(assetProperties);
            assetInstance.UpdateAssetProperties(assetProperties);
            // The refreshed instance is discarded, so the chain ends as a plain IPromise.
            return staging.RefreshAssetInputsAsync(assetInstance)
                .Then(instance => Promise.Resolved());
        }

        private void ConfigureAssetProperties(List<IAssetProperty> assetProperties)
        {
            for (int i = 0; i < assetProperties.Count; ++i)
            {
                var index = i;
                ConfigureAssetPropertyAtIndex(assetProperties, index);
            }
        }

        private void ConfigureAssetPropertyAtIndex(List<IAssetProperty> assetProperties, int index)
        {
            var original = assetProperties[index];
            // Example: with pairs [{p2, a7}] and properties [p1, p2], index 0 is left alone. Index
            // 1 becomes a ConstantAssetInputProperty for asset a7 that keeps p2's ID, Name and
            // CapabilityID.
            if (HasAssetInputValue(original.ID))
            {
                var inputValue = GetAssetInputValue(original.ID);
                var composit = GetConfiguredAssetInputProperty(original, inputValue.AssetID);
                ReplaceAtIndex(assetProperties, index, composit);
            }
        }

        private void ReplaceAtIndex(List<IAssetProperty> assetProperties, int index, IAssetProperty newAssetProperty)
        {
            // A null replacement leaves the original property in place.
            if (newAssetProperty != null)
            {
                assetProperties[index] = newAssetProperty;
            }
        }

        private IAssetProperty GetConfiguredAssetInputProperty(IAssetProperty original, string assetID)
        {
            return new ConstantAssetInputProperty(assetID, original.ID, original.Name, original.CapabilityID);
        }

        private AssetInputValue GetAssetInputValue(string assetPropertyID)
        {
            // Find returns the first match, so with duplicate property IDs the earliest pair wins.
            // Callers check HasAssetInputValue first because a miss returns a default struct with
            // null fields.
            return _assetInputValues.Find(a => a.AssetPropertyID == assetPropertyID);
        }

        private bool HasAssetInputValue(string assetPropertyID)
        {
            return _assetInputValues.Exists(a => a.AssetPropertyID == assetPropertyID);
        }
    }
}
