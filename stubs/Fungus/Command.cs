// Stand-in for the Fungus storytelling library, this project's fork (outside code): the base of
// every command, its info attribute and its base with a display choice.
using System;
using UnityEngine;

namespace Fungus
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CommandInfoAttribute : Attribute
    {
        public CommandInfoAttribute(string category, string commandName, string helpText, int priority = 0)
        {
            Category = category;
            CommandName = commandName;
            HelpText = helpText;
            Priority = priority;
        }

        public string Category { get; set; }
        public string CommandName { get; set; }
        public string HelpText { get; set; }
        public int Priority { get; set; }
    }

    /// <summary>A step of a block (a component on the flowchart's GameObject). OnEnter does the
    /// work and calls Continue to move on.</summary>
    public abstract class Command : MonoBehaviour
    {
        [SerializeField] protected int itemId = -1;

        private Block parentBlock;

        public int ItemId { get { return itemId; } set { itemId = value; } }

        public bool IsExecuting { get; set; }

        /// <summary>The block whose command list holds this command.</summary>
        public Block ParentBlock
        {
            get
            {
                if (parentBlock == null)
                {
                    foreach (Block block in GetComponents<Block>())
                    {
                        if (block.CommandList.Contains(this))
                        {
                            parentBlock = block;
                            break;
                        }
                    }
                }
                return parentBlock;
            }
            set { parentBlock = value; }
        }

        /// <summary>Position in the parent block's command list (-1 if in none).</summary>
        public int CommandIndex
        {
            get
            {
                Block block = ParentBlock;
                return block != null ? block.CommandList.IndexOf(this) : -1;
            }
        }

        protected virtual void Awake()
        {
            Flowchart flowchart = GetComponent<Flowchart>();
            if (itemId < 0 && flowchart != null)
            {
                itemId = flowchart.NextItemId();
            }
        }

        public virtual Flowchart GetFlowchart()
        {
            return GetComponent<Flowchart>();
        }

        /// <summary>Runs the command's work outside its block (Continue is then a no-op).</summary>
        public virtual void Execute()
        {
            OnEnter();
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        /// <summary>Moves the block on to the next command; does nothing unless this command is executing.</summary>
        public virtual void Continue()
        {
            if (!IsExecuting)
            {
                return;
            }
            Continue(CommandIndex + 1);
        }

        /// <summary>Makes the executing parent block go on at the given command, ending the one it waits on.</summary>
        public virtual void Continue(int nextCommandIndex)
        {
            OnExit();
            IsExecuting = false;
            Block block = ParentBlock;
            if (block != null && block.IsExecuting())
            {
                block.JumpToCommandIndex = nextCommandIndex;
            }
        }

        public virtual string GetSummary()
        {
            return "";
        }

        public virtual Color GetButtonColor()
        {
            return Color.white;
        }
    }

    public abstract class ControlWithDisplay<TDisplayEnum> : Command
    {
        [SerializeField] protected TDisplayEnum display;
    }
}
