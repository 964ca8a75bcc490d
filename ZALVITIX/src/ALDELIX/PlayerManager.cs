/*
 * Starts, restarts, stops and fast-forwards story flowcharts, and keeps the flowchart last started
 * or restarted in PlayFlowchart. Playback begins by executing the block named Start. The
 * scene-name overload first loads the scene through AssetBundleTool, then uses the GameObject
 * called Flowchart. Restarting a running flowchart stops its blocks and waits 0.2 seconds in a
 * coroutine before starting again. One fast-forward turns auto-play on at maximum speed and
 * advances the first active dialogue input. The other walks the selected block from its save point
 * to the next menu.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace ALDELIX
{
    public sealed class PlayerManager : COMSingleton<PlayerManager>
    {
        //每一本上/下的开头，现在是每一本一个Flowchart，如果以后要每一本一个Block的话（因为FixedBook1中包含了1-3的剧本），那么每一本的开头将由Block名字指定
        private const string START_BLOCK_NAME = "Start";

        public Flowchart PlayFlowchart
        {
            get
            {
                return _flowchart;
            }
        }

        /// <summary>
        /// Only PlayFromTheBeginning(Flowchart) and StopAndPlayFromTheBeginning set this field, and
        /// Stop does not clear it.
        /// </summary>
        private Flowchart _flowchart;

        public void PlayFromTheBeginning(Flowchart flowchart)
        {
            if (flowchart == null)
            {
                Debug.LogError("The flowchart is null.");
                return;
            }
            else
            {
                _flowchart = flowchart;
                flowchart.ExecuteBlock(START_BLOCK_NAME);
            }
        }

        public void PlayFromTheBeginning(string sceneName)
        {
			UnityEngine.Events.UnityAction onCompleted = delegate()
            {
                Flowchart flowchart = GameObject.Find("Flowchart").GetComponent<Flowchart>();
                PlayFromTheBeginning(flowchart);
            };
            // A null or empty scene name does nothing, so the completion callback never runs.
            if (!string.IsNullOrEmpty(sceneName))
            {
                AssetBundleTool.Instance.LoadScene(sceneName, null, false, onCompleted);
            }
        }

        /// <summary>
        /// 停止执行并且重进
        /// </summary>
        /// <param name="flowchart"></param>
        public void StopAndPlayFromTheBeginning(Flowchart flowchart)
        {
            if (flowchart == null)
            {
                Debug.LogError("The flowchart is null.");
                return;
            }
            else
            {
                _flowchart = flowchart;
                if (flowchart.HasExecutingBlocks())
                {
                    flowchart.StopAllBlocks();
                    // The coroutine runs on the flowchart component, so it ends with that object,
                    // and WaitForSeconds uses scaled time: at a time scale of 50, the 0.2 second
                    // delay lasts about 0.004 real seconds.
                    flowchart.StartCoroutine(DelayPlayFromTheBeginning(flowchart, 0.2f));
                }
                else
                {
                    PlayFromTheBeginning(flowchart);
                }
            }
        }
        IEnumerator DelayPlayFromTheBeginning(Flowchart flowchart, float delay)
        {
            yield return new WaitForSeconds(delay);
            PlayFromTheBeginning(flowchart);
        }

        /// <summary>
        /// 停止执行剧本
        /// </summary>
        /// <param name="flowchart"></param>
        public void Stop(Flowchart flowchart)
        {
            if (flowchart == null)
            {
                Debug.LogError("The flowchart is null.");
                return;
            }
            else
            {
                if (flowchart.HasExecutingBlocks())
                {
                    flowchart.StopAllBlocks();
                }
            }
        }

        /// <summary>
        /// 快进(在只能播放传统的Flowchart剧本时使用，使用Timeline就失效了)
        /// </summary>
        public void FastForward()
        {
            AutoPlayManager.Instance.TurnOn(true);
            // By default FindObjectsOfType skips inactive objects, and the loop then advances only
            // the first input whose own GameObject is active.
            DialogInput[] dialogInputs = UnityEngine.Object.FindObjectsOfType<DialogInput>();
            if (dialogInputs != null)
            {
                for (int i = 0; i < dialogInputs.Length; i++)
                {
                    if (dialogInputs[i].gameObject.activeSelf)
                    {
                        dialogInputs[i].SetNextLineFlag();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 快进(在只能播放传统的Flowchart剧本时使用，使用Timeline就失效了)
        /// </summary>
        public void FastForward(Flowchart flowchart)
        {
            if (flowchart == null)
            {
                Debug.LogError("The flowchart is null.");
                return;
            }
            Block block = flowchart.SelectedBlock;
            if (block == null)
            {
                Debug.LogError(string.Format("Current actively selected block in the Flowchart：{0} is null.", flowchart.GetName()));
            }
            else
            {
                Command command = block.SavePointCommand;//每一条Say命令都是一个SavePoint
                if (command == null)    //当 command 为 null 的时候无法得到准确的索引值
                {
                    Debug.LogError(string.Format("The currently executing command is null.Flowchart：{0} Block：{1}", flowchart.GetName(), block.BlockName));
                }
                else
                {
                    System.Collections.Generic.List<Command> commandList = block.CommandList;
                    if (commandList == null || commandList.Count <= 0)
                    {
                        Debug.LogError("No command in the current block.");
                    }
                    else
                    {
                        // Scanning starts at the save point's own index, so a save point at index
                        // 4 in a 10-command block checks indices 4 to 9; the first Menu found
                        // makes the block jump to that menu's index.
                        for (int i = command.CommandIndex; i < commandList.Count; i++)
                        {
                            command = commandList[i];
                            Menu menu = command as Menu;
                            if (menu)
                            {
                                menu.Continue(menu.CommandIndex);
                                return;
                            }
                            else if (i == commandList.Count - 1)    //如果遍历到末尾的时候，这个命令本身是Call，就执行它，否则不执行
                            {
                                Call call = command as Call;    //如果循环到最后一条命令是Call命令的话，就执行它，在这种情况下，Call命令后面的命令将不再遍历
                                if (call != null)
                                {
                                    call.OnEnter();
                                    // The recursive call reads SelectedBlock and its save point
                                    // again after the Call has entered.
                                    FastForward(flowchart);
                                    return;
                                }
                                else
                                {
                                    // With no menu and no trailing Call, execution jumps to the
                                    // last command of the block.
                                    command.Continue(command.CommandIndex);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
