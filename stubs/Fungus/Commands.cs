// Stand-in for the Fungus storytelling library, this project's fork (outside code): the Say, Menu
// and Call commands.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fungus
{
    /// <summary>Shows a line through the active say dialog and goes on when the player taps.</summary>
    [CommandInfo("Narrative", "Say", "Writes text in a dialog box.")]
    public class Say : Command
    {
        [SerializeField] protected string characterName = "";
        [TextArea(5, 10)]
        [SerializeField] protected string storyText = "";
        [SerializeField] protected SayDialog setSayDialog;

        public string CharacterName { get { return characterName; } set { characterName = value; } }

        public string StoryText { get { return storyText; } set { storyText = value; } }

        /// <summary>
        /// Unlike the public Fungus Say, which has options such as waitForClick, this stub always
        /// waits for the line input or auto-play before it goes on.
        /// </summary>
        public override void OnEnter()
        {
            // In the fork every Say is a save point of its block.
            Block block = ParentBlock;
            if (block != null)
            {
                block.SavePointCommand = this;
            }
            if (setSayDialog != null)
            {
                SayDialog.ActiveSayDialog = setSayDialog;
            }
            SayDialog sayDialog = SayDialog.GetSayDialog();
            Flowchart flowchart = GetFlowchart();
            sayDialog.SetActive(true);
            sayDialog.Say(flowchart.SubstituteVariables(characterName), flowchart.SubstituteVariables(storyText), delegate { Continue(); });
        }

        public override string GetSummary()
        {
            return string.IsNullOrEmpty(characterName) ? storyText : characterName + ": " + storyText;
        }

        public override Color GetButtonColor()
        {
            return new Color32(184, 210, 235, 255);
        }
    }

    /// <summary>Adds an option to the menu dialog and goes on at once; choosing the option runs its target block.</summary>
    [CommandInfo("Narrative", "Menu", "Displays a button in a multiple choice menu")]
    public class Menu : Command
    {
        [SerializeField] protected string text = "Option Text";
        [SerializeField] protected Block targetBlock;
        [SerializeField] protected bool hideIfVisited;
        [SerializeField] protected BooleanData interactable = new BooleanData(true);
        [SerializeField] protected BooleanData hideThisOption = new BooleanData(false);
        [SerializeField] protected MenuDialog setMenuDialog;

        /// <summary>The fork's prices of the option, in keys (星尘) and diamonds (星钻).</summary>
        public int keyPrice;
        public int diaPrice;

        public string Text { get { return text; } set { text = value; } }

        public Block TargetBlock { get { return targetBlock; } set { targetBlock = value; } }

        public override void OnEnter()
        {
            if (setMenuDialog != null)
            {
                MenuDialog.ActiveMenuDialog = setMenuDialog;
            }
            bool hideOption = (hideIfVisited && targetBlock != null && targetBlock.GetExecutionCount() > 0) || hideThisOption.Value;
            MenuDialog menuDialog = MenuDialog.GetMenuDialog();
            menuDialog.SetActive(true);
            Flowchart flowchart = GetFlowchart();
            string id = SceneManager.GetActiveScene().name + "_" + flowchart.name + "_" + ItemId;
            menuDialog.AddOption(id, flowchart.SubstituteVariables(text), interactable.Value, hideOption, targetBlock, keyPrice, diaPrice);
            Continue();
        }

        public override string GetSummary()
        {
            return text + " : " + (targetBlock != null ? targetBlock.BlockName : "<None>");
        }

        public override Color GetButtonColor()
        {
            return new Color32(184, 210, 235, 255);
        }
    }

    /// <summary>Ends its own block and runs the target block.</summary>
    [CommandInfo("Flow", "Call", "Execute another block in the same Flowchart as the command.")]
    public class Call : Command
    {
        [SerializeField] protected Block targetBlock;

        public Block TargetBlock { get { return targetBlock; } set { targetBlock = value; } }

        /// <summary>
        /// This stub always stops the calling block before it runs the target, and only in the
        /// target's own flowchart. The public Fungus Call has a call mode that can also keep the
        /// caller running or wait for the target to finish.
        /// </summary>
        public override void OnEnter()
        {
            if (targetBlock != null)
            {
                Block block = ParentBlock;
                if (block != null && block.IsExecuting())
                {
                    block.Stop();
                }
                targetBlock.GetFlowchart().ExecuteBlock(targetBlock);
            }
            Continue();
        }

        public override string GetSummary()
        {
            return targetBlock != null ? targetBlock.BlockName : "Error: No target block selected";
        }

        public override Color GetButtonColor()
        {
            return new Color32(235, 191, 217, 255);
        }
    }
}
