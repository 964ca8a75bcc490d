// Stand-in for the Fungus storytelling library, this project's fork (outside code): a block, a
// list of commands run in order on its flowchart (a component on the flowchart's GameObject).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public class Block : MonoBehaviour
    {
        [SerializeField] protected string blockName = "New Block";
        [SerializeField] protected int itemId = -1;
        [SerializeField] protected List<Command> commandList = new List<Command>();

        /// <summary>The fork's hook into the game: called with each command as it starts (the
        /// game's auto-play checks it; its story review keeps each line said).</summary>
        public static Action<Command> CommandStarting;

        private int executionCount;
        private bool executing;
        private int run;
        private int jumpToCommandIndex = -1;
        private Command activeCommand;

        public string BlockName { get { return blockName; } set { blockName = value; } }

        public int ItemId { get { return itemId; } set { itemId = value; } }

        public List<Command> CommandList { get { return commandList; } }

        /// <summary>The fork's restore point: the Say command that ran last in this block.</summary>
        public Command SavePointCommand { get; set; }

        public Command ActiveCommand { get { return activeCommand; } }

        internal int JumpToCommandIndex { set { jumpToCommandIndex = value; } }

        protected virtual void Awake()
        {
            Flowchart flowchart = GetFlowchart();
            if (itemId < 0 && flowchart != null)
            {
                itemId = flowchart.NextItemId();
            }
        }

        public Flowchart GetFlowchart()
        {
            return GetComponent<Flowchart>();
        }

        public bool IsExecuting()
        {
            return executing;
        }

        public int GetExecutionCount()
        {
            return executionCount;
        }

        /// <summary>Stops at once: the running command stops executing and no later one runs.</summary>
        public void Stop()
        {
            run++;
            if (activeCommand != null)
            {
                activeCommand.IsExecuting = false;
            }
            activeCommand = null;
            executing = false;
            jumpToCommandIndex = -1;
        }

        internal IEnumerator Execute(int commandIndex, Action onComplete)
        {
            int thisRun = ++run;
            executing = true;
            executionCount++;
            Flowchart flowchart = GetFlowchart();
            flowchart.SelectedBlock = this;
            jumpToCommandIndex = commandIndex;
            while (thisRun == run)
            {
                int index = jumpToCommandIndex;
                jumpToCommandIndex = -1;
                if (activeCommand != null)
                {
                    activeCommand.IsExecuting = false;
                }
                activeCommand = null;
                if (index < 0 || index >= commandList.Count)
                {
                    break;
                }
                Command command = commandList[index];
                if (command == null || !command.enabled)
                {
                    jumpToCommandIndex = index + 1;
                    continue;
                }
                float resumeTime = Time.time + flowchart.StepPause;
                while (thisRun == run && Time.time < resumeTime)
                {
                    yield return null;
                }
                if (thisRun != run)
                {
                    yield break;
                }
                activeCommand = command;
                command.ParentBlock = this;
                command.IsExecuting = true;
                if (CommandStarting != null)
                {
                    CommandStarting(command);
                }
                command.OnEnter();
                while (thisRun == run && jumpToCommandIndex < 0)
                {
                    yield return null;
                }
            }
            if (thisRun != run)
            {
                yield break;
            }
            executing = false;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
