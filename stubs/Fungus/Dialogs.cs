// Stand-in for the Fungus storytelling library, this project's fork (outside code): the say dialog,
// the menu dialog and the dialog input. Nothing is drawn: each shows its text in OnGUI (see
// Engine.DrawGUI), and a menu option is chosen by clicking its text (GUI.Click) or ChooseOption.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public class SayDialog : MonoBehaviour
    {
        private Action onNextLine;
        private float shownFor;

        /// <summary>The fork's auto-play: while this answers true, a line goes on by itself after
        /// AutoLineSeconds of game time.</summary>
        public static Func<bool> AutoPlay;

        public static float AutoLineSeconds = 2f;

        /// <summary>The dialog that Say commands write to.</summary>
        public static SayDialog ActiveSayDialog { get; set; }

        public string NameText { get; private set; }

        public string StoryText { get; private set; }

        /// <summary>The active dialog, else the first in the scene, else a new one (with its DialogInput).</summary>
        public static SayDialog GetSayDialog()
        {
            if (ActiveSayDialog == null)
            {
                SayDialog sayDialog = FindObjectOfType<SayDialog>();
                if (sayDialog == null)
                {
                    GameObject go = new GameObject("SayDialog");
                    sayDialog = go.AddComponent<SayDialog>();
                    go.AddComponent<DialogInput>();
                }
                ActiveSayDialog = sayDialog;
            }
            return ActiveSayDialog;
        }

        public virtual void SetActive(bool state)
        {
            gameObject.SetActive(state);
        }

        /// <summary>Shows the line and calls onComplete at the next line input.</summary>
        public virtual void Say(string characterName, string text, Action onComplete)
        {
            NameText = characterName;
            StoryText = text;
            onNextLine = onComplete;
            shownFor = 0f;
        }

        protected virtual void Update()
        {
            if (onNextLine == null || AutoPlay == null || !AutoPlay())
            {
                return;
            }
            shownFor += Time.deltaTime;
            if (shownFor >= AutoLineSeconds)
            {
                NextLine();
            }
        }

        /// <summary>Goes on from the line; the dialog fades out with it (the next line shows it again).</summary>
        public virtual void NextLine()
        {
            Action action = onNextLine;
            onNextLine = null;
            SetActive(false);
            if (action != null)
            {
                action();
            }
        }

        protected virtual void OnGUI()
        {
            if (!string.IsNullOrEmpty(NameText))
            {
                GUILayout.Label(NameText);
            }
            if (!string.IsNullOrEmpty(StoryText))
            {
                GUILayout.Label(StoryText);
            }
        }
    }

    /// <summary>Takes the player's tap: SetNextLineFlag, and the say dialog on this object goes on
    /// in the next Update.</summary>
    public class DialogInput : MonoBehaviour
    {
        private bool nextLineInputFlag;

        public virtual void SetNextLineFlag()
        {
            nextLineInputFlag = true;
        }

        protected virtual void Update()
        {
            if (!nextLineInputFlag)
            {
                return;
            }
            nextLineInputFlag = false;
            SayDialog sayDialog = GetComponent<SayDialog>();
            if (sayDialog != null)
            {
                sayDialog.NextLine();
            }
        }
    }

    public class MenuDialog : MonoBehaviour
    {
        public class Option
        {
            public string Id;
            public string Text;
            public bool Interactable;
            public Block TargetBlock;
            public int KeyPrice;
            public int DiaPrice;
        }

        private readonly List<Option> options = new List<Option>();

        public static MenuDialog ActiveMenuDialog { get; set; }

        public List<Option> Options { get { return options; } }

        /// <summary>The active dialog, else the first in the scene, else a new one.</summary>
        public static MenuDialog GetMenuDialog()
        {
            if (ActiveMenuDialog == null)
            {
                MenuDialog menuDialog = FindObjectOfType<MenuDialog>();
                if (menuDialog == null)
                {
                    menuDialog = new GameObject("MenuDialog").AddComponent<MenuDialog>();
                }
                ActiveMenuDialog = menuDialog;
            }
            return ActiveMenuDialog;
        }

        public virtual void SetActive(bool state)
        {
            gameObject.SetActive(state);
        }

        /// <summary>The fork's AddOption: id, text, prices; false when the option is hidden.</summary>
        public virtual bool AddOption(string id, string text, bool interactable, bool hideOption, Block targetBlock, int keyPrice, int diaPrice)
        {
            if (hideOption)
            {
                return false;
            }
            options.Add(new Option { Id = id, Text = text, Interactable = interactable, TargetBlock = targetBlock, KeyPrice = keyPrice, DiaPrice = diaPrice });
            return true;
        }

        public virtual void Clear()
        {
            options.Clear();
        }

        /// <summary>Closes the menu, stops the target's flowchart and runs the option's target block.</summary>
        public virtual bool ChooseOption(int index)
        {
            if (index < 0 || index >= options.Count || !options[index].Interactable)
            {
                return false;
            }
            Block targetBlock = options[index].TargetBlock;
            Clear();
            SetActive(false);
            if (targetBlock != null)
            {
                Flowchart flowchart = targetBlock.GetFlowchart();
                flowchart.StopAllBlocks();
                flowchart.ExecuteBlock(targetBlock);
            }
            return true;
        }

        protected virtual void OnGUI()
        {
            for (int i = 0; i < options.Count; i++)
            {
                if (GUILayout.Button(options[i].Text) && ChooseOption(i))
                {
                    break;
                }
            }
        }
    }
}
