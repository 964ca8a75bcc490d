/*
 * Transitional module state that tears components down. During its transition it starts
 * UninitializeAsync on every IUninitializable collected at construction, all at the same time, and
 * the transition completes when all of them have resolved. Entering, exiting and per-frame updates
 * do nothing.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Modules
{
    public class UninitializingState : TransitionalState, IModuleState
    {
        private readonly List<IUninitializable> _uninitializables;

        public ModuleStateType Type
        {
            get { return ModuleStateType.Uninitializing; }
        }

        public UninitializingState(List<IModuleComponent> components) : base(ModuleStateType.Uninitializing.ToString())
        {
            if (components == null)
                throw new System.ArgumentNullException("components");

            _uninitializables = components.ConvertAllFilterNull<IUninitializable>();
        }
        
        public override void Update()
        {
            // do nothing
        }

        /// <summary>
        /// Unlike initialization there is no Catch here, so a rejected uninitializer rejects the
        /// promise returned to the state machine. An empty list resolves at once.
        /// </summary>
        protected override IPromise PerformTransitionCore(IStateEvent currentEvent)
        {
            // Capacity is set to the number of uninitializables, since exactly one promise is
            // added per entry.
            var promisesUninitialize = new List<IPromise>(_uninitializables.Count);
            
            foreach (var uninit in _uninitializables)
            {
                promisesUninitialize.Add(uninit.UninitializeAsync());
            }

            return Promise.All(promisesUninitialize);
        }
        
        protected override void EnterCore(IStateEvent currentEvent, IState previousState)
        {
            
        }

        protected override void ExitCore(IStateEvent currentEvent, IState nextState)
        {
            
        }
    }
}
