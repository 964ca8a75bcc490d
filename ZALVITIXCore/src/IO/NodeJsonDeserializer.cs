/*
 * Builds a node in two phases so that nodes can refer to each other. StartCreation creates the
 * node from its ID, label, end flags and a deferred module lookup. FinishCreation, called later
 * with a lookup of nodes, adds the node's transitions and marks it initialized. StartCreation must
 * run first, because FinishCreation and CreateTransitions use the node it stored.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Nodes;
using UnityEngine;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.Json;

namespace ZALVITIX.Core.IO
{
    public class NodeJsonDeserializer : INodeJsonDeserializer
    {
        private readonly JToken _json;        

        /// <summary>
        /// Null until StartCreation runs; it becomes the source node of every transition created
        /// later.
        /// </summary>
        private INode _node;

        public bool IsNodeInitialized
        {
            get;
            private set;
        }

        public NodeJsonDeserializer(JToken nodeJson)
        {
            _json = nodeJson;            
        }               

        #region INodeJsonDeserializer Region

        /// <summary>
        /// Transition targets are resolved through getNodeByID in this phase, after the node itself
        /// exists.
        /// </summary>
        public INode FinishCreation(Func<string, INode> getNodeByID, ITransitionEffectSource transitionEffectSource)
        {
            List<ITransition> transitions = CreateTransitions(_json["transitions"], getNodeByID, transitionEffectSource);
            _node.AddTransitionRange(transitions);

            IsNodeInitialized = true;
            return _node;
        }

        public INode StartCreation(Func<string, IModule> getModuleByID)
        {
            if (getModuleByID == null)
                throw new ArgumentNullException(nameof(getModuleByID), "Parameter getModuleByID cannot be null!");

            string id              = _json.Value<string>("id");
            string label           = _json.Value<string>("label");
            string moduleID        = _json.Value<string>("moduleId");
            bool   isEnd           = _json.Value<bool>("isEnd");
            bool   isDeadEnd       = _json.Value<bool>("isDeadEnd");

            // The module is looked up only when the node calls getModule, so the module need not
            // exist when this runs.
            _node = new Node(id, label, getModule: () => getModuleByID(moduleID), isEnd: isEnd, isDeadEnd: isDeadEnd);
            
            return _node;
        }

        #endregion

        private List<ITransition> CreateTransitions(JToken transitionsJsonArray, Func<string, INode> getNodeByID, ITransitionEffectSource transitionEffectSource)
        {
            // Without a "transitions" key the result is null rather than an empty list, and
            // FinishCreation passes it on to AddTransitionRange.
            List<ITransition>   transitions = null;
            if (transitionsJsonArray != null)
            {
                TransitionJsonDeserializer              transitionJsonDeserializer  = new TransitionJsonDeserializer();
                transitions                                                         = new List<ITransition>();
                foreach (JToken singleTransitionJsonObject in transitionsJsonArray)
                {
                    ITransition transition = transitionJsonDeserializer.FromJson(singleTransitionJsonObject, _node, getNodeByID, transitionEffectSource);
                    transitions.Add(transition);                    
                }
            }

            return transitions;
        }
    }
}
