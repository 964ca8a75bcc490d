using ZALVITIX.Core.Components;
using ZALVITIX.Core.Modules;
using System;
using System.Collections.Generic;

namespace ZALVITIX.Core.Nodes
{
    /// <summary>
    /// A generic node that contains a module and a set of transitions
    /// </summary>
    public class Node : INode
    {

        public string ID { get; private set; }

        public string Label { get; private set; }

        /// <summary>
        /// Null until ResolveDependencies runs.
        /// </summary>
        public IModule Module { get; private set; }

        public bool IsEnd { get; private set; }

        public bool IsDeadEnd { get; private set; }

        public List<ITransition> Transitions { get; private set; }

        public bool HasResolvedDependencies { get; private set; }

        public event Action<ITransition> OnRequestTransition;

        private readonly Func<IModule> _getModule;

        /// <summary>
        /// Constructs a new node that can have transitions and a module
        /// </summary>
        /// <param name="id">A unique ID for the node</param>
        /// <param name="label">A human-readable label for debugging</param>
        /// <param name="getModule">A function used to lazily load the module; use it to perform preparation work before the module is used</param>
        /// <param name="isEnd">Whether this is the end of the node graph</param>
        /// <param name="isDeadEnd">Whether this node has no outgoing connections because some module criteria was not met (ie. a module with licensing that cannot proceed to the next node due to exported files from premium options being missing)</param>
        public Node(string id, string label, Func<IModule> getModule, bool isEnd = false, bool isDeadEnd = false)
        {
            this.ID = id;
            this.Label = label;
            this.IsEnd = isEnd;
            this.IsDeadEnd = isDeadEnd;
            this.Transitions = new List<ITransition>();
            _getModule = getModule;
        }

        /// <summary>
        /// Loads the module lazily, once. The flag makes repeat calls no-ops so end triggers are
        /// not subscribed twice. If getModule or the module's own resolution throws, the flag stays
        /// false and a later call tries again.
        /// </summary>
        public void ResolveDependencies()
        {
            if (HasResolvedDependencies)
                return;

            Module = _getModule();
            Module.ResolveDependencies();

            foreach (ITrigger trigger in Module.Triggers)
            {
                trigger.OnTriggered += OnTriggered;
            }

            HasResolvedDependencies = true;
        }

        public void AddTransition(ITransition transition)
        {
            Transitions.Add(transition);
        }

        public void AddTransitionRange(IEnumerable<ITransition> transitions)
        {
            Transitions.AddRange(transitions);
        }

        /// <summary>
        /// Returns null when no transition has that ID; the match is ordinal and case-sensitive.
        /// </summary>
        public ITransition GetTransition(string transitionID)
        {
            return
                Transitions.Find(t => t.ID.Equals(transitionID));
        }

        private void OnTriggered(ITrigger trigger)
        {
            //We don't care about normal module triggers, since they usually just
            //update an option's state. They will probably be queried at a later point
            if (!trigger.IsEnd)
                return;

            // If no transition is bound to this end trigger, null is passed on, which NodeGraph
            // treats as the end of the graph.
            ITransition matchingTransition = Transitions.Find(t => t.TriggerID.Equals(trigger.ID));

            //Found the end trigger. Need to start transitioning
            FireRequestTransition(matchingTransition);
        }

        private void FireRequestTransition(ITransition transition)
        {
            if (OnRequestTransition != null)
                OnRequestTransition(transition);
        }
    }
}
