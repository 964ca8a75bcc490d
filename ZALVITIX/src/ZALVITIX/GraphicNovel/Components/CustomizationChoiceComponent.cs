/*
 * A choice component whose options may need a staging area to prepare their assets.
 * InitializeAsync creates a Staging placed at (-50, 0, 0), initializes it and then initializes
 * each option in turn against it. Errors are logged, and the Catch makes the returned promise
 * resolve anyway. UninitializeAsync destroys that staging, so it expects InitializeAsync to have
 * run first.
 */
using System;
using RSG;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Actions;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Components
{
    public class CustomizationChoiceComponent<T> : BaseChoiceComponent, IInitializable, IUninitializable
        where T : IAssetInstance
    {
        private readonly string _assetID;
        private readonly AssetManager _assetManager;

        private IStaging _staging;

        private Func<string> _getLocalizedQuestionText;

        public string QuestionText
        {
            get
            {
                if (_getLocalizedQuestionText != null)
                {
                    // Called on each read, so the text follows whatever the delegate returns at
                    // that moment.
                    return _getLocalizedQuestionText();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public CustomizationChoiceComponent(string id, Func<string> getLocalizedQuestionText, IEnumerable<IOption> options, string assetID, AssetManager assetManager, IPremiumOptionChecker premiumOptionChecker = null) : base(id, options, premiumOptionChecker)
        {
            _getLocalizedQuestionText = getLocalizedQuestionText;
            _assetID = assetID;
            _assetManager = assetManager;
        }

        public IPromise InitializeAsync()
        {
            var parent = new Vector3(-50f, 0f, 0f);
            _staging = new Staging(_assetManager, false, $"Customization choice: {ID}", parent);
            
            var sequence = new List<Func<IPromise>>();
            // Promise.Sequence starts each step only after the previous one resolves, so options
            // see a staging that has already finished initializing.
            sequence.Add(() => { return _staging.InitializeAsync(); });
            
            foreach (var option in Options)
            {
                sequence.Add(() => { return InitOptionAsync(option, _assetID, _staging); });
            }

            // A failing step stops the sequence; the error is logged and the returned promise
            // still resolves.
            return Promise.Sequence(sequence).Catch((ex) => 
            {
                Debug.LogErrorFormat("Error initializing customization choice {0}: {1}", ID, ex);
            });
            
        }

        public IPromise UninitializeAsync()
        {
            // _staging is null before InitializeAsync or after a previous uninitialize.
            _staging.Destroy();
            _staging = null;
                
            return Promise.Resolved();
        }

        private IPromise InitOptionAsync(IOption option, string assetID, IStaging staging)
        {
            // Options that are not customization options need no setup and resolve at once.
            var customizationOption = option as ZALVITIX.GraphicNovel.Options.ICustomizationOption;
            if (customizationOption != null)
                return customizationOption.InitializeAsync(assetID, staging);
            else
                return Promise.Resolved();
        }
    }
}
