/*
 * Static traversals over TreeNode hierarchies: a depth-first search by ID, plus two ways of
 * flattening a tree into a queue, pre-order depth-first and level by level. All three treat a null
 * head as an empty tree. They rely on ChildrenCount, which reports 0 for a node whose child list
 * is null, so such nodes act as leaves. The tree must be acyclic, since none of them tracks
 * visited nodes.
 */
using System.Collections.Generic;

namespace PELRIMEX.Adapter
{
    public static class MultiTree
    {
        /// <summary>
        /// Checks the node itself before its children and returns the first match in pre-order; the
        /// node == null loop condition stops scanning siblings once a subtree finds one. For A with
        /// children B (whose child is D) and C, searching for C visits A, B, D, then C. A null name
        /// throws on Equals, while a node with a null ID simply fails to match.
        /// </summary>
        public static TreeNode DepthFirst_Search(string name, TreeNode head)
        {
            TreeNode node = null;
            if (head != null)
            {
                if (name.Equals(head.ID))
                {
                    node = head;
                }
                else
                {
                    int count = head.ChildrenCount;
                    for (int idx = 0; idx < count && node == null; ++idx)
                    {
                        node = DepthFirst_Search(name, head.Children[idx]);
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Appends in pre-order without clearing the queue first, so existing entries stay ahead;
        /// for A, B(D), C the order is A, B, D, C. Null children are skipped by the head check.
        /// </summary>
        public static void DepthFirst_Output(TreeNode head, ref Queue<TreeNode> outputQueue)
        {
            if (head == null)
                return;

            // Now
            outputQueue.Enqueue(head);

            // Children
            int count = head.ChildrenCount;
            for (int idx = 0; idx < count; ++idx)
            {
                DepthFirst_Output(head.Children[idx], ref outputQueue);
            }
        }

        public static Queue<TreeNode> BreadthFirst_Output(TreeNode head)
        {
            Queue<TreeNode> outputQueue = new Queue<TreeNode>();
            if (head == null)
                return outputQueue;

            // Children are queued for processing before their parent is written out, which still
            // yields level order: for A, B(D), C the result is A, B, C, D.
            Queue<TreeNode> processedQueue = new Queue<TreeNode>();
            processedQueue.Enqueue(head);

            while (processedQueue.Count != 0)
            {
                TreeNode node = processedQueue.Dequeue();              
                int count = node.ChildrenCount;
                for (int idx = 0; idx < count; ++idx)
                {
                    processedQueue.Enqueue(node.Children[idx]);
                }
                outputQueue.Enqueue(node);
            }

            return outputQueue;
        }
    }
}
