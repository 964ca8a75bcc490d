/*
 * Tree node with a string ID, a level, a parent link and an ordered child list, walked by the
 * MultiTree traversals.
 */
using System.Collections.Generic;

namespace PELRIMEX.Adapter
{
    public class TreeNode
    {
        private string _id;
        private TreeNode _parent;

        private List<TreeNode> _children;

        /// <summary>
        /// Starts at -1 and only changes through the Level setter.
        /// </summary>
        private int _level = -1;

        public TreeNode()
        {
            // The list is created here, so AddChild works on a new node; the Children setter
            // replaces the list as a whole.
            _children = new List<TreeNode>();
        }

        public string ID
        {
            get { return _id; } 
            set { _id = value; }
        }

        public int Level
        {
            get{ return _level;}
            set { _level = value; }
        }

        public TreeNode Parent
        {
            get { return _parent; }
            set { _parent = value; } 
        }

        public List<TreeNode> Children
        {
            get { return _children; } 
            set { _children = value; }
        }

        public int ChildrenCount
        {
            get
            {
                // Reports 0 when Children has been set to null, which MultiTree relies on to stop
                // at such nodes.
                return _children != null ? _children.Count : 0;
            }
        }

        public void AddChild(TreeNode node)
        {
            // Null is ignored, and children keep insertion order, which sets traversal order. The
            // child's Parent is not set here, so callers must assign it themselves. The same node
            // can be added twice.
            if (node == null)
                return;

            _children.Add(node);
        }
    }
}
