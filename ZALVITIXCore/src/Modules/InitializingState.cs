/*
 * A transitional module state that runs initialization during its transition, in two stages.
 * Components are sorted by interface at construction. The asset-dependent ones are initialized in
 * parallel with the asset instance source first. The plain initializables start, also in parallel,
 * only after all of the first stage have resolved. A failure in either stage is caught and logged,
 * so it does not reject the transition.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Modules
{
    public class InitializingState : TransitionalState, IModuleState
    {
        private readonly IAssetInstanceSource _assetInstanceSource;
        private readonly List<IInitializable> _initializables;
        private readonly List<IAssetDependentInitializable> _assetDependentInitializables;

        public ModuleStateType Type
        {
            get { return ModuleStateType.Initializing; }
        }

        public InitializingState(
            IAssetInstanceSource assetInstanceSource,
            List<IModuleComponent> components) : base (ModuleStateType.Initializing.ToString())
        {
            if (assetInstanceSource == null)
                throw new ArgumentNullException("assetInstanceSource");
            
            if (components == null)
                throw new ArgumentNullException("components");

            _assetInstanceSource = assetInstanceSource;
            // A component that implements both interfaces appears in both lists and receives both
            // calls, one in each stage.
            _initializables = components.ConvertAllFilterNull<IInitializable>();
            _assetDependentInitializables = components.ConvertAllFilterNull<IAssetDependentInitializable>();
        }

        public override void Update()
        {
            // do nothing
        }

        protected override IPromise PerformTransitionCore(IStateEvent currentEvent)
        {
            // The second stage waits on Promise.All over the first stage. If any first-stage
            // promise rejects, the second stage is skipped and the error goes to the Catch log.
            return InitAssetDependent(_assetDependentInitializables)
                .Then(() => InitInitializables(_initializables))
                .Catch(ex => Debug.LogError(ex.ToString()));
        }

        protected override void EnterCore(IStateEvent currentEvent, IState previousState)
        {
            
        }

        protected override void ExitCore(IStateEvent currentEvent, IState nextState)
        {
            
        }

        private IPromise InitAssetDependent(List<IAssetDependentInitializable> initializables)
        {
            var promisesInit = new List<IPromise>();
            
            foreach (var init in initializables)
            {
                promisesInit.Add(init.InitializeAsync(_assetInstanceSource));
            }

            // With an empty list, Promise.All resolves at once, so the plain initializables start
            // right away.
            return Promise.All(promisesInit);
        }

        private IPromise InitInitializables(List<IInitializable> initializables)
        {
            var promisesInit = new List<IPromise>();

            foreach (var init in initializables)
            {
                promisesInit.Add(init.InitializeAsync());
            }

            return Promise.All(promisesInit);
        }
    }
}
