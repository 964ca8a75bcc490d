/*
 * Records the commands held in the flowchart's ListCacheCommands as pairs of block item id and
 * command index, and replays them on restore. The serializable list is created lazily through
 * CommandDataList, so an object whose list was never set still works. Restore runs the pairs in
 * the order they were saved. For each pair it looks up the block by item id, logs an error if the
 * block is missing, and otherwise executes the first command with a matching index.
 */
using UnityEngine;
using System.Collections.Generic;
using Fungus;

namespace ALDELIX
{
    [System.Serializable]
    public class CommandsInfo
    {
        [System.Serializable]
        public class CommandData
        {
            public int blockItemId; //Block Item Id
            public int commandIndex;    //Command Index
        }

        public List<CommandData> list;

        private List<CommandData> CommandDataList
        {
            get
            {
                if (list == null)
                {
                    list = new List<CommandData>();
                }
                return list;
            }
        }

        public CommandsInfo(Flowchart flowchart)
        {
            foreach (Command command in flowchart.ListCacheCommands)
            {
                CommandData data = new CommandData
                {
                    blockItemId = command.ParentBlock.ItemId,
                    commandIndex = command.CommandIndex
                };
                CommandDataList.Add(data);
            }
        }

        public void Restore(Flowchart flowchart)
        {
            if (flowchart == null)
            {
                Debug.LogError("Can't find the flowchart while restoring commands info.");
                return;
            }
            if (CommandDataList != null && CommandDataList.Count > 0)
            {
                foreach (CommandData data in CommandDataList)
                {
                    Block block = flowchart.FindBlock(data.blockItemId);
                    if (block == null)
                    {
                        Debug.LogError("Can't find the block with itemId " + data.blockItemId);
                    }
                    else
                    {
                        foreach (Command command in block.CommandList)
                        {
                            // Commands are matched by their CommandIndex value rather than by list
                            // position, so a saved index of 3 runs the command that reports index
                            // 3.
                            if (data.commandIndex == command.CommandIndex)
                            {
                                command.Execute();
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
