/*
 * Drives a graph of nodes. It tracks the current node, runs one coroutine that updates every
 * module that has asked for updates, and runs a transition as a coroutine whenever the current
 * node requests one. Setting CurrentNode is the central step, because it moves the
 * transition-request subscription and the module start and end callbacks from the old node to the
 * new one. Nodes must be added before Play, which starts at the initial node ID, resumes from a
 * node set by SetResumeFromNode, or throws. Module update requests are buffered in start and stop
 * sets and applied at the top of each Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Nodes
{
    public class NodeGraph : INodeGraph
    {
        public INode CurrentNode
        {
            get
            {
                return _currentNode;
            }
            // Order matters here. The old node is unsubscribed and its module ended before the
            // field changes, and the new node is subscribed and started after. This way
            // OnEndModule always receives the previous module and OnStartModule the new one.
            // Assigning null only ends the old module.
            set
            {
                //Nothing has changed, return
                if (_currentNode == value)
                    return;

                //Unsubscribe from the current node and its modules
                if (_currentNode != null)
                {
                    _currentNode.OnRequestTransition -= HandleTransitionRequest;
                    _callbacks.Invoke_OnEndModule(_currentNode.Module);
                }

                _currentNode = value;

                //Subscribe to the new node and its modules
                if (value != null)
                {
                    value.OnRequestTransition += HandleTransitionRequest;
                    // Trigger subscriptions are made at most once per module and are never
                    // removed, so returning to a node does not add a second End handler.
                    SubscribeToModuleTriggerEvents(value.Module);
                    _callbacks.Invoke_OnStartModule(value.Module);
                }
            }
        }

        public bool IsFinished
        {
            // True only when there is a current node, it has no outgoing transitions, and its
            // module reports ModuleStateType.Finished. With no current node this is false.
            get { return (CurrentNode != null && CurrentNode.Transitions.Count == 0 && CurrentNode.Module.StateType == ModuleStateType.Finished); }
        }

        public event Action<INodeGraph> OnNodeGraphEnd;
        public event Action<INodeGraph> OnNodeGraphStart;
        public event Action<INodeGraph> OnNodeGraphResume;

        public bool IsPlaying { get; private set; }

        private readonly GamebookCallbacks _callbacks;

        private INode _currentNode;

        private INode _resumeNode;

        private string _initialNodeID;

        private List<INode> _nodes;
        //Maintain a faster lookup for updating modules
        private HashSet<IModule> _modulesToUpdate, _modulesToStartUpdate, _modulesToStopUpdate;
        /// <summary>
        /// Holds the modules whose triggers already carry the End handler from
        /// SubscribeToModuleTriggerEvents, so that each module is subscribed only once.
        /// </summary>
        private HashSet<IModule> _modulesWithSubscribedTriggerEvents;

        /// <summary>
        /// These handles let Pause stop the update loop and any running transition. A null handle
        /// means nothing is running.
        /// </summary>
        private UnityEngine.Coroutine _moduleUpdateProcess;
        private UnityEngine.Coroutine _transitionProcess;

        public NodeGraph(string initialNodeID, GamebookCallbacks callbacks)
        {
            // A null callbacks object is rejected here because the CurrentNode setter calls it on
            // every node change.
            if (callbacks == null)
                throw new System.ArgumentNullException("callbacks");

            IsPlaying = false;
            _modulesToUpdate = new HashSet<IModule>();
            _modulesToStopUpdate = new HashSet<IModule>();
            _modulesToStartUpdate = new HashSet<IModule>();
            _modulesWithSubscribedTriggerEvents = new HashSet<IModule>();
            _initialNodeID = initialNodeID;
            _callbacks = callbacks;
            _nodes = new List<INode>();
        }

        /// <summary>
        /// Adds a new node to the node graph. Make sure to call this method before calling Play/TryPlay
        /// </summary>
        /// <param name="node">Node.</param>
        public void AddNode(INode node)
        {
            // node.Module is read immediately, so it must already be non-null. For Node, this
            // means ResolveDependencies must have run, since its Module stays null until then.
            _nodes.Add(node);
            // The module's requests to start or stop updating only go into the buffer sets, and
            // they take effect at the next Update.
            node.Module.OnRequestUpdateStart += OnModuleRequestUpdateStart;
            node.Module.OnRequestUpdateEnd += OnModuleRequestUpdateEnd;
        }

        public void AddNodeRange(IEnumerable<INode> nodes)
        {
            foreach(var node in nodes)
                AddNode(node);
        }

        public INode GetNode(string nodeID)
        {
            // Returns the first node with a matching ID, or null when there is none.
            return _nodes.Find(m => m.ID.Equals(nodeID));
        }

        /// <summary>
        /// Sets which node to resume play from
        /// </summary>
        /// <param name="node"></param>
        public void SetResumeFromNode(string nodeID)
        {
            // An unknown ID stores null, so the next Play starts fresh if no current node is set.
            _resumeNode = GetNode(nodeID);
        }

        public IEnumerator HandleTransitionEvent(string transitionID)
        {
            // An unknown transition ID yields null, and the overload below then does nothing
            // except clear _transitionProcess.
            ITransition transition = CurrentNode.GetTransition(transitionID);
            var transitionProcess = HandleTransitionEvent(transition);
            while (transitionProcess.MoveNext())
                yield return null;
        }

        public IEnumerator HandleTransitionEvent(ITransition transition)
        {
            if (transition != null)
            {
                // The transition calls back with its destination when it switches nodes, so
                // CurrentNode changes in the middle of the transition. The later assignment to the
                // same node then stops at the setter's equality check.
                var transitionProcess = transition.ExecuteAsync((node) => CurrentNode = node);

                while (transitionProcess.MoveNext())
                    yield return transitionProcess.Current;

                INode nextNode = transition.DestinationNode;

                if (nextNode != null)
                {
                    CurrentNode = nextNode;
                }
                else
                {
                    //We've reached the end of the nodegraph
                    Debug.Log("Reached the end of the NodeGraph!");
                    // Pause also stops the module update coroutine and pauses the current module.
                    Pause();
                }
            }

            _transitionProcess = null;
        }

        public void Play()
        {
            //Starting up fresh
            if (!IsCurrentNodeSet() && _resumeNode == null)
            {
                Initialize();
                if (OnNodeGraphStart != null)
                    OnNodeGraphStart(this);
            }
            //We're resuming
            else if (_resumeNode != null)
            {
                CurrentNode = _resumeNode;
                _resumeNode = null;

                if (OnNodeGraphResume != null)
                    OnNodeGraphResume(this);
            }
            //The _resumeNode param was set to an invalid node
            else
            {
                throw new Exception("Invalid node state in NodeGraph.Play()");
            }

            // IsPlaying stops a second Play from starting another update coroutine. If Initialize
            // found no initial node, nothing is played.
            if (IsCurrentNodeSet() && !IsPlaying)
            {
                IsPlaying = true;
                CurrentNode.Module.Play();

                //Only need a single coroutine for updating all modules, and the coroutine usually
                //starts up where it left off last time, unless a new coroutine was started while
                //execution was within the MoveNext() call (which it shouldn't)
                _moduleUpdateProcess = UnityRuntime.StartCoroutine(UpdateAsync());
            }
        }

        public void Pause()
        {
            // IsPlaying is cleared only when a current node exists, but both coroutines are
            // stopped in every case.
            if (IsCurrentNodeSet())
            {
                IsPlaying = false;
                CurrentNode.Module.Pause();
            }

            if (_moduleUpdateProcess != null)
            {
                UnityRuntime.StopCoroutine(_moduleUpdateProcess);
                _moduleUpdateProcess = null;
            }

            if (_transitionProcess != null)
            {
                UnityRuntime.StopCoroutine(_transitionProcess);
                _transitionProcess = null;
            }
        }

        public void Reset()
        {
            if (IsCurrentNodeSet())
            {
                CurrentNode.Module.Reset();
            }

            // Setting CurrentNode to null fires OnEndModule for the old module through the setter.
            // IsPlaying and the coroutines are left unchanged.
            CurrentNode = null;
        }

        public bool TrySetCurrentNode(string nodeID)
        {
            INode getNode = _nodes.Find(m => m.ID.Equals(nodeID));

            if (getNode == null)
            {
                Debug.LogError(string.Format("Could not find module with ID {0}!", nodeID));
                return false;
            }

            // The previous module is reset before the switch, and then the setter ends it and
            // starts the new one.
            if (CurrentNode != null)
                CurrentNode.Module.Reset();

            CurrentNode = getNode;
            return true;

        }

        /// <summary>
        /// Because changes are buffered, modules that request a start or stop during the loop below
        /// do not modify the set being iterated. For example, a module that asks to start and to
        /// stop in the same frame is added and then removed, so it gets no update.
        /// </summary>
        public void Update()
        {
            //Update our list of modules to include modules that need to start being updated, and remove ones that need
            //to stop updating. Stopping updates is processed last so that we can process the last update of the modules
            //that want to stop updating
            _modulesToUpdate.AddRange(_modulesToStartUpdate);
            _modulesToUpdate.RemoveWhere(m => _modulesToStopUpdate.Contains(m));
            _modulesToStartUpdate.Clear();
            _modulesToStopUpdate.Clear();

            foreach (IModule module in _modulesToUpdate)
            {
                module.Update();
            }
        }

        private void Initialize()
        {
            // A missing ID logs an error and leaves CurrentNode null, which Play then checks
            // before starting anything.
            CurrentNode = GetNode(_initialNodeID);

            if(CurrentNode == null)
            {
                Debug.LogError("Missing Start Node: The node with initalNodeId <" + _initialNodeID + "> was not found.");
            }
        }

        private void FireOnNodeGraphEnd()
        {
            if (OnNodeGraphEnd != null)
                OnNodeGraphEnd(this);
        }

        private void HandleTransitionRequest(ITransition transition)
        {
            // Node raises a null transition when an end trigger matches none of its transitions,
            // and the graph treats that as reaching its end.
            if (transition == null)
            {
                FireOnNodeGraphEnd();
            }
            else
            {
                // Each request runs in its own coroutine, and the stored handle is what lets Pause
                // stop it.
                _transitionProcess = UnityRuntime.StartCoroutine(HandleTransitionEvent(transition));
            }
        }

        private bool IsCurrentNodeSet()
        {
            return CurrentNode != null;
        }

        private void OnModuleRequestUpdateEnd(IModule module)
        {
            _modulesToStopUpdate.Add(module);
        }

        private void OnModuleRequestUpdateStart(IModule module)
        {
            _modulesToStartUpdate.Add(module);
        }

        private IEnumerator UpdateAsync()
        {
            // Calls Update once per frame without end. Only StopCoroutine in Pause ends it.
            while (true)
            {
                Update();
                yield return null;
            }
        }

        private void SubscribeToModuleTriggerEvents(IModule module)
        {
            if (_modulesWithSubscribedTriggerEvents.Contains(module))
                return;

            //Once any of this module's triggers fires, notify the module to perform a GotoEnd action
            foreach (ITrigger trigger in module.Triggers)
            {
                // The lambda captures this module, so any of its triggers ends it. This handler
                // runs alongside Node's own trigger handler, which requests the transition.
                trigger.OnTriggered += (t) => module.End();
            }

            _modulesWithSubscribedTriggerEvents.Add(module);
        }
    }
}
