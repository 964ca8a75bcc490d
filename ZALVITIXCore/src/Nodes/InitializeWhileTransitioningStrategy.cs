using ZALVITIX.Core.Modules;
using RSG;
using System;
using System.Collections;
using UnityEngine;

namespace ZALVITIX.Core.Nodes
{
    /// <summary>
    /// A transition strategy where the start node's module will be uninitialized and the 
    /// destination node's module will be initialized while the transition effects are playing
    /// </summary>
    public class InitializeWhileTransitioningStrategy : ITransitionStrategy
    {
        public ITransitionEffect PreInitEffect { get; set; }
        public ITransitionEffect DuringInitEffect { get; set; }
        public ITransitionEffect PostInitEffect { get; set; }

        public InitializeWhileTransitioningStrategy()
        {

        }

        /// <summary>
        /// Sequence: pre effect, then destination init alongside the during effect, then
        /// uninitialize start, switch nodes, post effect, and Play. StartNode and DestinationNode
        /// must both be non-null.
        /// </summary>
        public IEnumerator ExecuteTransitionAsync(ITransition transition, Action<INode> onSwitchNodes)
        {
            IModule startModule = transition.StartNode.Module;
            IModule destinationModule = transition.DestinationNode.Module;

            //Pre-init state: start effect is playing, but nothing else has happened yet
            IEnumerator preInitEffectProcess = GetTransitionEffectProcess(PreInitEffect);

            if (preInitEffectProcess != null)
            {
                while (preInitEffectProcess.MoveNext())
                    yield return preInitEffectProcess.Current;
            }

            //Cleanup the start effect
            if (PreInitEffect != null)
                PreInitEffect.CleanUp();

            //During init state: init next node while the during transition effect is playing at the same time
            IEnumerator duringInitEffectProcess = GetTransitionEffectProcess(DuringInitEffect);
            IPromise<IModuleState> nextInitPromise = destinationModule.Initialize();
            bool initProcessHasNext = true;

            // The flag clears once initialization resolves or rejects; a rejection is logged and
            // the transition goes on.
            nextInitPromise.Done((s) => initProcessHasNext = false, (ex) =>
            {
                Debug.LogErrorFormat("{0} caught error while initializing destination module: {1}", GetType().Name, ex);
                initProcessHasNext = false;
            });

            bool hasNext = true;

            // Runs at least one frame and ends only once the effect has finished and init has
            // resolved. The effect advances one step per frame, and its yielded values are not
            // waited on.
            while (hasNext)
            {
                bool transitionEffectHasNext = duringInitEffectProcess != null ? duringInitEffectProcess.MoveNext() : false;

                hasNext = transitionEffectHasNext || initProcessHasNext;
                yield return null;
            }

            if (DuringInitEffect != null)
                DuringInitEffect.CleanUp();

            //Post-init state: switch the modules and let the post-init transition effect play now
            bool runPostTransitionEffect = false;
            // onSwitchNodes runs only after the old module finishes uninitializing. On rejection
            // the error is logged and the post effect and Play still run.
            SwitchNodes(transition).Then(s =>
                onSwitchNodes(transition.DestinationNode)
            ).Done(() => { runPostTransitionEffect = true; }, (ex) => { Debug.LogErrorFormat("{0} caught error while switching nodes: {1}", GetType().Name, ex); runPostTransitionEffect = true; });

            while (!runPostTransitionEffect)
                yield return null;

            IEnumerator postInitEffectProcess = GetTransitionEffectProcess(PostInitEffect);

            if (postInitEffectProcess != null)
            {
                while (postInitEffectProcess.MoveNext())
                    yield return null;
            }

            if (PostInitEffect != null)
                PostInitEffect.CleanUp();


            //Call play here on the newly initialized module
            transition.DestinationNode.Module.Play();
        }

        private IPromise<IModuleState> SwitchNodes(ITransition transition)
        {
            //Uninitialize the current module
            return transition.StartNode.Module.Uninitialize();
        }

        private static IEnumerator GetTransitionEffectProcess(ITransitionEffect transitionEffect)
        {
            IEnumerator process = null;

            if (transitionEffect != null)
                //Start playing the effect animation
                process = transitionEffect.EffectPlaybackAsync(() => Debug.Log("Transition effect end!"));

            return process;
        }
    }
}
