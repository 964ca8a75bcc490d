// Stand-in for the Fungus storytelling library, this project's fork (outside code): the flowchart,
// which holds the blocks (components on its own GameObject) and runs them as coroutines.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        private static readonly Regex VariablePattern = new Regex(@"\{\$([^}]+)\}");

        /// <summary>Seconds to wait before each command runs (0: none).</summary>
        public float StepPause { get; set; }

        /// <summary>The block that last started executing.</summary>
        public Block SelectedBlock { get; set; }

        /// <summary>Commands whose effect is replayed when a save is restored (the fork's cache).</summary>
        public List<Command> ListCacheCommands { get; } = new List<Command>();

        /// <summary>Values that SubstituteVariables puts in place of {$Name}.</summary>
        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();

        public string GetName()
        {
            return gameObject.name;
        }

        public bool IsActive()
        {
            return gameObject.activeInHierarchy;
        }

        public Block FindBlock(string blockName)
        {
            foreach (Block block in GetComponents<Block>())
            {
                if (block.BlockName == blockName)
                {
                    return block;
                }
            }
            return null;
        }

        public Block FindBlock(int itemId)
        {
            foreach (Block block in GetComponents<Block>())
            {
                if (block.ItemId == itemId)
                {
                    return block;
                }
            }
            return null;
        }

        public bool ExecuteBlock(string blockName)
        {
            Block block = FindBlock(blockName);
            if (block == null)
            {
                Debug.LogError("Block " + blockName + " does not exist");
                return false;
            }
            return ExecuteBlock(block);
        }

        /// <summary>Starts the block at the given command; false if it is already executing.</summary>
        public bool ExecuteBlock(Block block, int commandIndex = 0, Action onComplete = null)
        {
            if (block == null)
            {
                Debug.LogError("Block must not be null");
                return false;
            }
            if (block.IsExecuting())
            {
                Debug.LogWarning("Block " + block.BlockName + " is already executing");
                return false;
            }
            StartCoroutine(block.Execute(commandIndex, onComplete));
            return true;
        }

        public bool HasExecutingBlocks()
        {
            foreach (Block block in GetComponents<Block>())
            {
                if (block.IsExecuting())
                {
                    return true;
                }
            }
            return false;
        }

        public void StopAllBlocks()
        {
            foreach (Block block in GetComponents<Block>())
            {
                if (block.IsExecuting())
                {
                    block.Stop();
                }
            }
        }

        public string SubstituteVariables(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }
            return VariablePattern.Replace(input, delegate (Match match)
            {
                object value;
                return Variables.TryGetValue(match.Groups[1].Value, out value) && value != null ? value.ToString() : match.Value;
            });
        }

        /// <summary>One more than the highest item id of the blocks and commands on this object.</summary>
        public int NextItemId()
        {
            int max = -1;
            foreach (Block block in GetComponents<Block>())
            {
                max = Math.Max(max, block.ItemId);
            }
            foreach (Command command in GetComponents<Command>())
            {
                max = Math.Max(max, command.ItemId);
            }
            return max + 1;
        }
    }
}
