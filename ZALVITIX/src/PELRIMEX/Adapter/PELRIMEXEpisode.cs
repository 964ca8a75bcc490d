/*
 * Wraps a node graph as a playable episode and, before playback, decides which asset packages to
 * fetch first. InitializeAsync resolves dependencies once and registers every staging component's
 * required assets. It then walks the node graph breadth-first from the initial node, attaching to
 * each node the package IDs its staging component needs, using the asset-to-package map given to
 * SetAssetIDMap. The nodes from the start of that order up to the start node plus PrepareNodeNum,
 * plus the children of the last one, form a prepare list that is handed to a PELRIMEXStaging;
 * PrepareRemaindAssets asks that staging for the rest. Playback calls go to the node graph, whose
 * start, resume and end events are re-raised as episode events, and save states combine the
 * current node, game-state markers, component states and active assets.
 */
using ZALVITIX.Core.AdventureMap;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IoC;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.Nodes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Serialization;
using RSG;
using UnityEngine;

namespace PELRIMEX.Adapter
{
    /// <summary>
    /// Implements IEpisode over an INodeGraph. It owns the containers of nodes, modules, staging
    /// components, conditions and feedback, and builds the PELRIMEX asset package order on top of
    /// them.
    /// </summary>
    public class PELRIMEXEpisode : IEpisode
    {
        private readonly string _id;
        private readonly string _title;
        private readonly string _language;
        /// <summary>
        /// These containers start empty in the constructor. ResolveDependencies, the package order
        /// and FindNode all read from them.
        /// </summary>
        private readonly IBaseContainer<IFeedback> _feedback;
        private readonly IBaseContainer<ICondition> _conditions;
        private readonly IBaseContainer<IStagingComponent> _stagings;
        private readonly IBaseContainer<IModule> _modules;
        private readonly IBaseContainer<INode> _nodes;

        /// <summary>
        /// Called on every Settings read, so each read may return a fresh value. When it is null,
        /// Settings returns null.
        /// </summary>
        private readonly Func<IEpisodeSettings> _getSettings;

        private readonly INodeGraph _nodeGraph;

        /// <summary>
        /// Set only after Staging.InitializeAsync resolves, and cleared by ResetStaging. Play
        /// throws while it is false.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Root of the breadth-first walk. It is also the start node when InitializeAsync gets an
        /// empty ID.
        /// </summary>
        private string _initialNodeID;
        /// <summary>
        /// Used only to find where playback begins within _assetPackagesNodeList. It does not
        /// change the root of the walk.
        /// </summary>
        private string _startNodeID;
        /// <summary>
        /// Raw value stored by SetPrepareNodeNum. The PrepareNodeNum getter clamps it and writes
        /// the clamped value back here.
        /// </summary>
        private int _prepareNodeNum;
        /*string: assetid, listStr: assetPackageidList*/
        private Dictionary<string, List<string>> _dictAssetIDToAssetPackageIDList;
        /// <summary>
        /// Maps a node ID to the package info of its staging component's assets. Nodes with no
        /// mapped packages have no entry.
        /// </summary>
        private Dictionary<string, List<AssetPackageInfo>> _dictNodeRequireAssetPackageInfo;
        /// <summary>
        /// Every node reachable from the initial node, in breadth-first order. It is null before
        /// InitializeAsync, or when the initial node is not found.
        /// </summary>
        private List<AssetPackagesNode> _assetPackagesNodeList;
        /// <summary>
        /// Cached result of GetPrepareAssetIDList. StagingRegisterPrepareAssets sets it to null so
        /// that each initialization rebuilds it.
        /// </summary>
        private List<string> _prepareAssetIDList;
        /// <summary>
        /// Cached result of GetPrepareAssetPackageIDList. Nothing in this class clears it.
        /// </summary>
        private List<string> _prepareAssetPackageIDList;

        /// <summary>
        /// Stores the collaborators and subscribes to the node graph's events. The graph receives
        /// its nodes later, in ResolveDependencies.
        /// </summary>
        public PELRIMEXEpisode(
            string id,
            string title,
            string language,
            INodeGraph nodeGraph,
            IStaging staging,
            ILocalizedTextSource localizedTextSource,
            Func<IEpisodeSettings> getSettings = null)
        {
            _id = id;
            _title = title;
            _language = language;

            _nodeGraph = nodeGraph;

            _stagings = new BaseContainer<IStagingComponent>();
            _conditions = new BaseContainer<ICondition>();
            _feedback = new BaseContainer<IFeedback>();
            Components = new BaseContainer<IModuleComponent>();
            _modules = new BaseContainer<IModule>();
            _nodes = new BaseContainer<INode>();
            GameState = new GameState();

            Staging = staging;
            LocalizedTextSource = localizedTextSource;

            _getSettings = getSettings;

            // The handlers re-raise these graph events as PlaybackStarted, PlaybackResumed and
            // PlaybackFinished, passing this episode as the argument.
            _nodeGraph.OnNodeGraphStart += NodeGraph_OnNodeGraphStart;
            _nodeGraph.OnNodeGraphResume += NodeGraph_OnNodeGraphResume;
            _nodeGraph.OnNodeGraphEnd += NodeGraph_OnNodeGraphEnd;
        }

        public string ID
        {
            get { return _id; }
        }

        public string Title
        {
            get { return _title; }
        }

        public string Language
        {
            get { return _language; }
        }

        public IBaseContainer<IFeedback> Feedback
        {
            get { return _feedback; }
        }

        public IBaseContainer<ICondition> Conditions
        {
            get { return _conditions; }
        }

        public IBaseContainer<IModuleComponent> Components { get; private set; }

        public IBaseContainer<IStagingComponent> Stagings
        {
            get { return _stagings; }
        }

        public IBaseContainer<IModule> Modules
        {
            get { return _modules; }
        }

        public IBaseContainer<INode> Nodes
        {
            get { return _nodes; }
        }

        public INode CurrentNode
        {
            get { return _nodeGraph.CurrentNode; }
        }

        public IModule CurrentModule
        {
            // Null when no node is current, so callers do not have to check CurrentNode first.
            get { return CurrentNode == null ? null : CurrentNode.Module; }
        }

        public IGameState GameState { get; protected set; }

        public IEpisodeSettings Settings
        {
            get
            {
                if (_getSettings != null)
                {
                    return _getSettings();
                }

                return null;
            }
        }

        public IAdventureMapData AdventureMapData { get; set; }

        public ILocalizedTextSource LocalizedTextSource { get; private set; }

        public IStaging Staging { get; private set; }
        /// <summary>
        /// Becomes true once ResolveDependencies has run to the end. Nothing clears it, so
        /// ResetStaging does not make dependencies resolve again.
        /// </summary>
        public bool HasResolvedDependencies { get; private set; }
        public List<AssetPackagesNode> AssetPackagesNodeList { get { return _assetPackagesNodeList; } }
        /// <summary>
        /// Clamps the stored count to the range 1 to the number of ordered nodes. With 4 ordered
        /// nodes, a stored 0 gives 1 and a stored 10 gives 4. With no order it returns 0.
        /// </summary>
        public int PrepareNodeNum
        {
            get 
            {
                if (_assetPackagesNodeList == null || _assetPackagesNodeList.Count <=0)
                {
                    return 0;
                }
                _prepareNodeNum = Mathf.Max(1, _prepareNodeNum);
                _prepareNodeNum = Mathf.Min(_assetPackagesNodeList.Count, _prepareNodeNum);
                return _prepareNodeNum;
            }
        
        }

        public event Action<IEpisode> PlaybackStarted;

        public event Action<IEpisode> PlaybackResumed;

        public event Action<IEpisode> PlaybackFinished;

        public event Action<IEpisode> PlaybackReset;

        public void SetInitialNodeID(string id)
        {
            _initialNodeID = id;
        }

        /// <summary>
        /// Values below 1 become 1. The upper bound is applied later, by the PrepareNodeNum getter.
        /// </summary>
        public void SetPrepareNodeNum(int num)
        {
            _prepareNodeNum = Mathf.Max(1, num);
        }

        public void SetAssetIDMap(Dictionary<string, List<string>> dict)
        {
            // The dictionary is kept by reference, not copied. Building per-node package info and
            // the prepare package list both read it, so set it before InitializeAsync.
            _dictAssetIDToAssetPackageIDList = dict;
        }

        public IPromise InitializeAsync()
        {
            // An empty start ID makes the order use the ID given to SetInitialNodeID as the start
            // node.
            return InitializeAsync(string.Empty);
        }

        public IPromise InitializeAsync(string startNodeID = "")
        {
            Debug.LogFormat(">>> Start PELRIMEXEpisode->InitializeAsync, time:{0} <<<", Time.time);

            // Only a finished initialization returns early. A second call made before the staging
            // promise resolves runs the whole sequence again.
            if (_isInitialized)
            {
                return Promise.Resolved();
            }

            // Runs first because it hands the nodes to the node graph and resolves the nodes,
            // modules and components that the later steps read.
            ResolveDependencies();

            // Every staging component's assets are registered as required, whether or not they
            // fall within the prepare span.
            foreach (IStagingComponent stagingComponent in Stagings)
            {
                Staging.RegisterRequiredAssets(stagingComponent.RequiredAssetIDs);
            }

            //PELRIMEX initialize asset packages squence
            InitializeAssetPackagesSequene(startNodeID);
            // Needs the order built on the line above. It runs before Staging.InitializeAsync, so
            // the subset is already registered when the staging initializes.
            StagingRegisterPrepareAssets();

            Debug.LogFormat(">>> Start PELRIMEXStaging->InitializeAsync, time:{0} <<<", Time.time);
            return Staging.InitializeAsync().Then(() =>
            {
                _isInitialized = true;
                Debug.LogFormat(">>> Finish PELRIMEXStaging->InitializeAsync, time:{0} <<<", Time.time);
                return;
            });
        }

        /// <summary>
        /// Rejects, rather than throwing, when the staging is not a PELRIMEXStaging, so callers can
        /// handle the failure in the promise chain.
        /// </summary>
        public IPromise PrepareStaging()
        {
            PELRIMEXStaging pelrimexStaging = Staging as PELRIMEXStaging;
            if (pelrimexStaging != null)
            {
                return pelrimexStaging.PrepareAssetsAsync();
            }
            else
            {
                return Promise.Rejected(new Exception("PrepareStaging -> pelrimexStaging is null."));
            }
        }

        public void PrepareRemaindAssets()
        {
            // Unlike PrepareStaging, this returns quietly when the staging is not a
            // PELRIMEXStaging, with no error.
            PELRIMEXStaging pelrimexStaging = Staging as PELRIMEXStaging;
            if (pelrimexStaging == null)
            {
                return;
            }
            pelrimexStaging.PrepareRemainAssets();
        }

        private void StagingRegisterPrepareAssets()
        {
            // With no ordered nodes, the earlier prepare list is kept and nothing is registered.
            if (_assetPackagesNodeList == null || _assetPackagesNodeList.Count <= 0)
            {
                return;
            }
            // Dropping the cache makes GetPrepareAssetIDList rebuild the list from the current
            // order and start node.
            if (_prepareAssetIDList != null)
            {
                _prepareAssetIDList.Clear();
            }
            _prepareAssetIDList = null;
            _prepareAssetIDList = GetPrepareAssetIDList();

            // The list is built even when the staging is not a PELRIMEXStaging, but it is only
            // registered with one.
            PELRIMEXStaging pelrimexStaging = Staging as PELRIMEXStaging;
            if (pelrimexStaging == null)
            {
                return;
            }
            pelrimexStaging.RegisterPrepareAssets(_prepareAssetIDList);
        }

        /// <summary>
        /// Collects the asset IDs of every node from the start of the order up to the start
        /// node plus PrepareNodeNum, plus the children of the last node in that span. With 10
        /// ordered nodes, the start node at index 2 and PrepareNodeNum 3, count is 5: nodes 0 to 4
        /// are taken, then the children of node 4.
        /// </summary>
        private List<string> GetPrepareAssetIDList()
        {
            // Returns the cached list without checking whether the order or the start node has
            // changed since it was built.
            if (_prepareAssetIDList != null)
            {
                return _prepareAssetIDList;
            }

            _prepareAssetIDList = new List<string>();

            if (_assetPackagesNodeList == null || _assetPackagesNodeList.Count <= 0)
            {
                return _prepareAssetIDList;
            }

            // A start ID missing from the order counts as the last node. count then equals the
            // list length, so every node is taken.
            int currentNodeIndex = _assetPackagesNodeList.FindIndex(item => { return item.ID == _startNodeID; });
            if (currentNodeIndex < 0)
            {
                currentNodeIndex = _assetPackagesNodeList.Count - 1;
            }

            // The list is non-empty here, so PrepareNodeNum is at least 1 and currentNodeIndex is
            // at least 0. count is therefore at least 1, and lastNode below always exists.
            int count = Mathf.Min(_assetPackagesNodeList.Count, currentNodeIndex + PrepareNodeNum);
            for (int i = 0; i < count; i++)
            {
                AssetPackagesNode node = _assetPackagesNodeList[i];
                AddAssetIDListFromNode(node, ref _prepareAssetIDList);
            }

            AssetPackagesNode lastNode = _assetPackagesNodeList[count - 1];
            // Children holds one entry per transition, including nodes already taken, so every
            // direct successor of the last node is covered. Duplicate asset IDs are skipped when
            // added.
            foreach (TreeNode child in lastNode.Children)
            {
                AssetPackagesNode childNode = child as AssetPackagesNode;
                AddAssetIDListFromNode(childNode, ref _prepareAssetIDList);
            }
            Debug.Log("_prepareAssetIDList.Count:" + _prepareAssetIDList.Count);
            return _prepareAssetIDList;
        }

        /// <summary>
        /// Appends each of the node's asset IDs once, keeping the order in which they were first
        /// seen. A node with null or empty package info adds nothing.
        /// </summary>
        private void AddAssetIDListFromNode(AssetPackagesNode node, ref List<string> outputList)
        {
            List<AssetPackageInfo> infos = node.assetPackageInfoList;
            if (infos == null || infos.Count <= 0)
            {
                return;
            }
            foreach (AssetPackageInfo info in infos)
            {
                if (!outputList.Contains(info.assetID))
                {
                    outputList.Add(info.assetID);
                }
            }
        }

        /// <summary>
        /// Maps the prepared asset IDs to package IDs and caches the result. Later calls
        /// return the same list even if the prepare list has been rebuilt since.
        /// </summary>
        public List<string> GetPrepareAssetPackageIDList()
        {
            if (_prepareAssetPackageIDList != null)
            {
                return _prepareAssetPackageIDList;
            }

            _prepareAssetPackageIDList = new List<string>();
            List<string> prepareAssetIDList = GetPrepareAssetIDList();
            // Follows the prepare asset order, so packages of earlier nodes come before those of
            // later ones.
            foreach (string assetID in prepareAssetIDList)
            {
                // Asset IDs missing from the map, or mapped to null or empty lists, add no
                // packages.
                if (_dictAssetIDToAssetPackageIDList.Keys.Contains(assetID))
                {
                    List<string> list = _dictAssetIDToAssetPackageIDList[assetID];
                    if (list != null && list.Count > 0)
                    {
                        _prepareAssetPackageIDList.AddRange(list);
                    }
                }
            }
            
            // Packages shared by several assets are listed once. Distinct runs only after all the
            // AddRange calls.
            _prepareAssetPackageIDList = _prepareAssetPackageIDList.Distinct().ToList();
            Debug.Log("_prepareAssetPackageIDList.Count:" + _prepareAssetPackageIDList.Count);
            return _prepareAssetPackageIDList;
        }

        /// <summary>
        /// Unions the package IDs of every ordered node, not only those in the prepare span. It
        /// reads _assetPackagesNodeList directly, so it needs the order that InitializeAsync
        /// builds.
        /// </summary>
        public List<string> GetAllAssetPackageIDList()
        {
            var totalList = new List<string>();
            foreach (var node in _assetPackagesNodeList)
            {
                var nodeSetList = node.assetPackageInfoList;
                if (nodeSetList != null)
                {
                    foreach (var info in nodeSetList)
                    {
                        // Each info holds the map's own list for its asset, so the same IDs can
                        // repeat across nodes until Distinct removes them below.
                        totalList.AddRange(info.assetPackageIDList);
                    }
                }
                else
                {
                    Debug.Log("AssetPackageInfoList in null:" + node.ID);
                }
            }
            totalList = totalList.Distinct().ToList();

            return totalList;
        }

        /// <summary>
        /// Dumps all package IDs and every ordered node, writes the text to a file under
        /// Application.persistentDataPath named after the episode ID, and logs it.
        /// </summary>
        private void Debug_PrintInfo()
        {
            List<string> totalList = GetAllAssetPackageIDList();

            StringBuilder sb = new StringBuilder();
            sb.Append("Print All AssetPackageID:" + totalList.Count);
            sb.Append("\n");
            int i = 0;
            foreach (var id in totalList)
            {
                // i is incremented before use, so entries are numbered from 1.
                sb.Append(string.Format("[{0}]: {1} \n", ++i, id));
            }

            sb.Append("\n");
            sb.Append("Print AssetPackageNodeList:" + _assetPackagesNodeList.Count);
            sb.Append("\n");
            // i is reset so the node dump also numbers from 1.
            i = 0;
            {
                StringBuilder sb2 = new StringBuilder();
                foreach (var node in _assetPackagesNodeList)
                {
                    sb.AppendFormat("[{0}] nodeInfo:{1} \n", ++i, node.ToString());
                }

                {
                    // File.WriteAllText replaces any earlier dump for the same episode ID.
                    string path = Application.persistentDataPath + string.Format("\\Log_EpisodeDownloadSequence_{0}.log", ID);
                    File.WriteAllText(path, sb.ToString());
                    Debug.Log(sb.ToString());
                }
            }
        }

        /// <summary>
        /// The order of steps matters. The start ID is chosen first, then the per-node package info
        /// is built, then the breadth-first order is built, because CreateAssetPackagesNode reads
        /// that info.
        /// </summary>
        private void InitializeAssetPackagesSequene(string startNodeID)
        {
            if (string.IsNullOrEmpty(startNodeID))
            {
                startNodeID = _initialNodeID;
            }

            _startNodeID = startNodeID;
            CreateAllNodeRequireAssetPackageInfo();
            _assetPackagesNodeList = BreadthFirst_SortAssetPackagesNode();
        }

        /// <summary>
        /// 创建所有节点的资源包信息.
        /// /// </summary>
        private void CreateAllNodeRequireAssetPackageInfo()
        {
            // Replaced on each call rather than updated, so entries from an earlier initialization
            // do not carry over.
            _dictNodeRequireAssetPackageInfo = new Dictionary<string, List<AssetPackageInfo>>();
            foreach (INode node in Nodes)
            {
                var module = node.Module as PELRIMEXModule;
                // Nodes whose module is not a PELRIMEXModule, or whose staging component cannot be
                // found, are logged and get no package info.
                if (module == null)
                {
                    Debug.LogError("CreateNodeAssetsID -> module is not pelrimex type.");
                    continue;
                }

                var stagingComponentID = module.StagingComponentID;
                // Finds the first staging component whose ID equals the module's
                // StagingComponentID.
                var stagingComponent = Stagings.FirstOrDefault(item => item.ID.Equals(stagingComponentID));
                if (stagingComponent == null)
                {
                    Debug.LogError("CreateNodeAssetsID -> conn't fine stag:" + stagingComponentID);
                    continue;
                }
                var assetIDs = stagingComponent.RequiredAssetIDs;
                if (assetIDs != null && assetIDs.Count() > 0)
                {
                    var infos = new List<AssetPackageInfo>();
                    foreach (string assetID in assetIDs)
                    {
                        // Assets missing from the map, or mapped to an empty list, are left out. A
                        // node whose assets are all left out gets no entry, and
                        // CreateAssetPackagesNode then leaves its package info null.
                        if (_dictAssetIDToAssetPackageIDList.ContainsKey(assetID))
                        {
                            List<string> assetPackageIDList = _dictAssetIDToAssetPackageIDList[assetID];
                            if (assetPackageIDList.Count > 0)
                            {
                                // The info keeps the map's list itself, so it shares that list
                                // with _dictAssetIDToAssetPackageIDList.
                                infos.Add(new AssetPackageInfo(assetID, assetPackageIDList));
                            }
                        }
                    }

                    if (infos.Count > 0)
                    {
                        _dictNodeRequireAssetPackageInfo[node.ID] = infos;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order walk. A node is appended to outputList before its transitions are
        /// followed, so a node reached again through a cycle is found in the list and returns null.
        /// Unknown IDs also return null. Each recursive result is passed to AddChild. Nodes built
        /// here get no episodeNode.
        /// </summary>
        private AssetPackagesNode SortAssetPackagesNode(ref List<AssetPackagesNode> outputList, string nodeID, int level = 0, AssetPackagesNode parent = null)
        {
            if (outputList != null && outputList.Count > 0 && outputList.Exists(item => { return item.ID.Equals(nodeID); }))
            {
                Debug.LogFormat("SortAssetPackagesNode -> node[{0}] has been visited.", nodeID);
                return null;
            }

            INode node = FindNode(nodeID);
            if (node == null)
            {
                Debug.LogError("CreateAssetPackagesNode -> Cann't Find Node:" + nodeID);
                return null;
            }

            AssetPackagesNode assetPackagesNode = new AssetPackagesNode();
            assetPackagesNode.ID = node.ID;
            // level grows by one per recursion, so it is the depth along the first path that
            // reached the node.
            assetPackagesNode.Level = level;
            assetPackagesNode.Parent = parent;
            assetPackagesNode.moduleID = node.Module.ID;
            assetPackagesNode.stagingComponentID = (node.Module as PELRIMEXModule).StagingComponentID;
            if (_dictNodeRequireAssetPackageInfo.ContainsKey(node.ID))
            {
                assetPackagesNode.assetPackageInfoList = _dictNodeRequireAssetPackageInfo[node.ID];
            }

            outputList.Add(assetPackagesNode);
            foreach (ITransition transition in node.Transitions)
            {
                string childID = transition.DestinationNode.ID;
                AssetPackagesNode childNode = SortAssetPackagesNode(ref outputList, childID, level + 1, assetPackagesNode);
                assetPackagesNode.AddChild(childNode);
            }

            return assetPackagesNode;
        }

        /// <summary>
        /// 广度优先.
        /// </summary>
        /// <returns>output</returns>
        public List<AssetPackagesNode> BreadthFirst_SortAssetPackagesNode()
        {
            List<AssetPackagesNode> output = new List<AssetPackagesNode>();
            Queue<AssetPackagesNode> queueNode = new Queue<AssetPackagesNode>();

            int level = 0;
            // The walk always starts at _initialNodeID, not at the start node chosen in
            // InitializeAsync. A missing initial node makes the whole order null, which
            // StagingRegisterPrepareAssets and PrepareNodeNum treat as no order.
            INode node = FindNode(_initialNodeID);
            if (node == null)
            {
                Debug.LogError("CreateAssetPackagesNode -> Cann't Find Node:" + _initialNodeID);
                return null;
            }

            AssetPackagesNode assetPackagesNode = CreateAssetPackagesNode(node, 0, null);
            queueNode.Enqueue(assetPackagesNode);
            while (queueNode.Count > 0)
            {
                AssetPackagesNode parent = queueNode.Dequeue();
                output.Add(parent);

                // level counts dequeued nodes, not depth. With root A linking to B and C, both
                // children of A get 1, the children of B get 2, and the children of C get 3.
                level++;
                foreach (ITransition transition in parent.episodeNode.Transitions)
                {
                    string childID = transition.DestinationNode.ID;
                    INode childEpisodeNode = FindNode(childID);
                    // A new AssetPackagesNode is made for every transition, so a node reached
                    // twice appears as two objects. Only the object that was queued is later
                    // dequeued and given children of its own.
                    AssetPackagesNode childNode = CreateAssetPackagesNode(childEpisodeNode, level, parent);
                    parent.Children.Add(childNode);
                    // Nodes already in the output or waiting in the queue are skipped. This stops
                    // the loop from going round graph cycles forever.
                    bool notVisit = output.Exists(item => { return item.ID == childNode.ID; }) || queueNode.Any(item => item.ID == childNode.ID);
                    if (!notVisit)
                    {
                        queueNode.Enqueue(childNode);
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Copies the node's ID, module ID, staging component ID and any package info into a tree
        /// node. The info list is shared with _dictNodeRequireAssetPackageInfo, not copied.
        /// </summary>
        private AssetPackagesNode CreateAssetPackagesNode(INode episodeNode, int level, AssetPackagesNode parent)
        {
            AssetPackagesNode assetPackagesNode = new AssetPackagesNode();
            assetPackagesNode.episodeNode = episodeNode;
            assetPackagesNode.ID = episodeNode.ID;
            assetPackagesNode.Level = level;
            assetPackagesNode.Parent = parent;
            assetPackagesNode.moduleID = episodeNode.Module.ID;
            // Assumes the node's module is a PELRIMEXModule. Any other module type fails at this
            // cast.
            assetPackagesNode.stagingComponentID = (episodeNode.Module as PELRIMEXModule).StagingComponentID;
            if (_dictNodeRequireAssetPackageInfo.ContainsKey(episodeNode.ID))
            {
                assetPackagesNode.assetPackageInfoList = _dictNodeRequireAssetPackageInfo[episodeNode.ID];
            }

            return assetPackagesNode;
        }

        private INode FindNode(string id)
        {
            // Linear scan that returns the first node with a matching ID, or null when none
            // matches.
            var node = _nodes.FirstOrDefault(item => item.ID.Equals(id));
            return node;
        }

        public string GetAssetIDFromMarkerID(string markerID)
        {
            // Returns null when GameState.Get gives no marker for the ID.
            var marker = GameState.Get<AssetIdMarker>(markerID);
            return marker != null ? marker.Value : null;
        }

        public void Play()
        {
            // InitializeAsync must have finished, meaning its staging promise resolved, before
            // playback can start.
            if (!_isInitialized)
            {
                throw new Exception(string.Format("Please call {0}.{1}() before calling {2}()", GetType(), "InitializeAsync", "Play"));
            }

            _nodeGraph.Play();
        }

        public void Pause()
        {
            _nodeGraph.Pause();
        }

        /// <summary>
        /// Resets the graph and the markers but not the staging or the initialized flag, so Play
        /// can follow without another InitializeAsync.
        /// </summary>
        public void ResetPlayback()
        {
            _nodeGraph.Reset();
            GameState.Reset();

            if (PlaybackReset != null)
            {
                PlaybackReset(this);
            }
        }

        /// <summary>
        /// Clearing the flag makes the next InitializeAsync redo registration, the package order
        /// and Staging.InitializeAsync. Dependency resolution is skipped because
        /// HasResolvedDependencies stays true.
        /// </summary>
        public void ResetStaging()
        {
            Staging.Reset();
            _isInitialized = false;
        }

        public void ResolveDependencies()
        {
            if (HasResolvedDependencies)
            {
                return;
            }

            // Nodes and modules are always resolved. The other containers resolve only items that
            // implement IDeferredDependencyResolver and are not yet resolved.
            foreach (var node in _nodes)
            {
                node.ResolveDependencies();
            }

            foreach (var module in _modules)
            {
                module.ResolveDependencies();
            }

            this.ResolveDependenciesIfRequired(_conditions);
            this.ResolveDependenciesIfRequired(_feedback);
            this.ResolveDependenciesIfRequired(Components);

            this.ResolveDependenciesIfRequired(GameState);

            // The node graph receives its nodes only here, which is why InitializeAsync and
            // RestoreFromSaveState call this method first.
            _nodeGraph.AddNodeRange(Nodes);

            // Set last, so an exception partway through leaves it false and the next call starts
            // over.
            HasResolvedDependencies = true;
        }

        public ISaveStateItem GetSaveState()
        {
            // Needs a current node with a module. The current module's components are converted to
            // ISaveable to gather their save states.
            List<ISaveable> containers = CurrentModule.Components.ConvertAllFilterNull<ISaveable>();

            // CurrentComponentSaveStates is a LINQ Select, so each component's GetSaveState runs
            // when that sequence is enumerated, not on this line.
            return new EpisodeSaveState
            {
                SavedEntityID = ID,
                CurrentNodeID = CurrentNode.ID,
                Markers = GameState,
                CurrentComponentSaveStates = containers.Select(c => c.GetSaveState()),
                ActiveAssetSaveStates = Staging.GetActiveAssetSaveStates()
            };
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            // Runs first so that the graph has its nodes and the components are resolved before
            // the saved node and components are looked up.
            if (!HasResolvedDependencies)
            {
                ResolveDependencies();
            }

            var episodeSaveState = saveState as EpisodeSaveState;

            // A save state of another type, or one saved for another episode ID, is logged and
            // ignored, leaving this episode unchanged.
            if (episodeSaveState == null || episodeSaveState.SavedEntityID != ID)
            {
                Debug.LogError("Invalid save state for episode " + ID);
                return;
            }

            _nodeGraph.SetResumeFromNode(episodeSaveState.CurrentNodeID);
            GameState.CopyMarkerValues(episodeSaveState.Markers);

            foreach (var componentSaveState in episodeSaveState.CurrentComponentSaveStates)
            {
                // Components are matched by saved entity ID. A result that is null or not
                // ILoadable is skipped.
                IModuleComponent component = Components.Get(componentSaveState.SavedEntityID);
                ILoadable loadableComponent = component as ILoadable;

                if (loadableComponent != null)
                {
                    loadableComponent.RestoreFromSaveState(componentSaveState);
                }
            }

            // Active assets are restored last, after the resume node, markers and components.
            Staging.RestoreActiveAssetsFromSaveStates(episodeSaveState.ActiveAssetSaveStates);
        }

        /// <summary>
        /// This and the two handlers below raise the matching episode event only when it has
        /// subscribers.
        /// </summary>
        private void NodeGraph_OnNodeGraphStart(INodeGraph nodeGraph)
        {
            if (PlaybackStarted != null)
            {
                PlaybackStarted(this);
            }
        }

        private void NodeGraph_OnNodeGraphResume(INodeGraph nodeGraph)
        {
            if (PlaybackResumed != null)
            {
                PlaybackResumed(this);
            }
        }

        private void NodeGraph_OnNodeGraphEnd(INodeGraph nodeGraph)
        {
            if (PlaybackFinished != null)
            {
                PlaybackFinished(this);
            }
        }

        /// <summary>
        /// Only items that implement IDeferredDependencyResolver and report themselves unresolved
        /// are resolved, so repeated calls never resolve an item twice.
        /// </summary>
        private void ResolveDependenciesIfRequired<T>(IBaseContainer<T> container) where T : IIDIdentified<string>
        {
            foreach (var item in container)
            {
                var deferred = item as IDeferredDependencyResolver;

                if (deferred != null && deferred.HasResolvedDependencies == false)
                {
                    deferred.ResolveDependencies();
                }
            }
        }

        /*These configurations are only for the PELRIMEX project*/
        /* asset package config */
        public class AssetPackageInfo
        {
            /// <summary>
            /// One asset ID paired with the package IDs it maps to.
            /// </summary>
            public string assetID;
            public List<string> assetPackageIDList;

            public AssetPackageInfo(string assetid, List<string> assetpackageidlist)
            {
                assetID = assetid;
                assetPackageIDList = assetpackageidlist;
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("assetID:{0}, assetPackageID:", assetID));
                // Every package ID, including the last, is followed by a comma and a space.
                foreach (string pID in assetPackageIDList)
                {
                    sb.Append(string.Format("{0}, ", pID));
                }
                return sb.ToString();
            }
        }

        public class AssetPackagesNode : TreeNode
        {
            /// <summary>
            /// Set only by CreateAssetPackagesNode. The breadth-first walk reads its transitions to
            /// find children.
            /// </summary>
            public INode episodeNode;
            public string moduleID;
            public string stagingComponentID;
            /// <summary>
            /// Null when the node's staging assets map to no packages. The readers in this class
            /// check for null.
            /// </summary>
            public List<AssetPackageInfo> assetPackageInfoList;

            public AssetPackagesNode() { }

            /// <summary>
            /// Produces one header line per node, followed by one tab-indented line for each
            /// package info.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("nodeID:{0}, moduleID:{1}, stagID:{2}, assetPackageInfoList: \n", ID, moduleID, stagingComponentID));
                if (assetPackageInfoList != null)
                {
                    foreach (var info in assetPackageInfoList)
                    {
                        sb.AppendFormat("\t {0} \n", info.ToString());
                    }
                }
                return sb.ToString();
            }
        }
    }
}
