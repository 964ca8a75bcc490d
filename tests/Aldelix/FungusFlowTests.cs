/*
 * Tests that chapter commands advance a bare flowchart one after another. The constructor puts a
 * Flowchart and a single Block named Start on one object. Add appends command components to the
 * block's list in call order, which is the order they run. Windows are built in code from named
 * children, and panels are opened through UIController. The tests step time with Engine.Frame or
 * RunFor, press buttons through Click, and assert which command is active until the block stops.
 * Each test ends by asserting that the engine caught no exceptions.
 */
using System;
using ALDELIX;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Aldelix
{
    /// <summary>
    /// A chapter's flowchart runs the project's own commands; each goes on when its time or its
    /// event comes.
    /// </summary>
    public class FungusFlowTests : AldelixTest
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this object already exists when
        /// the components are added to it.
        /// </summary>
        private readonly GameObject flowchartObject = new GameObject("Flowchart");
        private readonly Flowchart flowchart;
        private readonly Block block;

        public FungusFlowTests()
        {
            flowchart = flowchartObject.AddComponent<Flowchart>();
            // The block sits on the flowchart's own object, and ExecuteBlock finds it there by the
            // name set next.
            block = flowchartObject.AddComponent<Block>();
            block.BlockName = "Start";
        }

        /// <summary>
        /// Each command is a component on the flowchart object and is appended to the block's list,
        /// so the order of Add calls is the order of execution.
        /// </summary>
        private T Add<T>() where T : Command
        {
            T command = flowchartObject.AddComponent<T>();
            block.CommandList.Add(command);
            return command;
        }

        /// <summary>
        /// RectTransform always goes first in the component list, ahead of the extra components.
        /// SetParent with false keeps the child's local layout rather than its world position.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            Type[] types = new Type[components.Length + 1];
            types[0] = typeof(RectTransform);
            components.CopyTo(types, 1);
            GameObject child = new GameObject(name, types);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Builds the Wechat window's child tree with the names and nesting it is given here. The
        /// window component is added only after the whole tree exists, and its touch mask and
        /// options menu are assigned directly.
        /// </summary>
        private static GameObject BuildWechatWindow()
        {
            GameObject window = new GameObject("UIWechatWindow", typeof(RectTransform));
            GameObject bg = Child(window, "bg");
            GameObject contacts = Child(bg, "Contacts", typeof(ToggleGroup));
            Child(contacts, "Content", typeof(ContentSizeFitter));
            Child(Child(Child(bg, "right"), "Messages"), "Content");
            UIWechatWindow wechat = window.AddComponent<UIWechatWindow>();
            wechat.touchMask = Child(window, "touchMask");
            wechat.options = Child(window, "options", typeof(MenuDialog)).GetComponent<MenuDialog>();
            return window;
        }

        /// <summary>
        /// Buttons, dialog and info area sit under names that the tests later reach by path, such
        /// as Info/Name and PhoneCallDialog/ContentText.
        /// </summary>
        private static GameObject BuildPhoneCallWindow()
        {
            GameObject window = new GameObject("UIPhoneCallWindow", typeof(RectTransform));
            Child(window, "AnswerButton", typeof(Image), typeof(Button));
            Child(window, "HangupButton", typeof(Image), typeof(Button));
            Child(window, "DialogContinueButton", typeof(Image), typeof(Button));
            GameObject dialog = Child(window, "PhoneCallDialog");
            Child(Child(dialog, "Portrait", typeof(Image)), "Name", typeof(Text));
            Child(dialog, "ContentText", typeof(Text));
            GameObject info = Child(window, "Info");
            Child(info, "Portrait", typeof(Image));
            Child(info, "Name", typeof(Text));
            Child(info, "CallDuration", typeof(Text));
            window.AddComponent<UIPhoneCallWindow>();
            return window;
        }

        /// <summary>
        /// Invokes onClick on a button found by path under the active panel, skipping any input
        /// handling.
        /// </summary>
        private static void Click(string path)
        {
            UIController.Instance.ActiveUIPanel.GetComponentByPath<Button>(path).onClick.Invoke();
        }

        [Fact]
        public void WaitMailAndWechatOptionContinueInTurn()
        {
            Add<WaitFrames>();
            Add<MailReceiveCallMethod>();
            WechatOption option = Add<WechatOption>();
            option.Text = "去见她";
            // The window is opened before the block runs, so the option command has a window to
            // put its choice into.
            UIWechatWindow wechat = UIController.Instance.OpenWindow<UIWechatWindow>(Engine.BuildAsset(BuildWechatWindow));

            flowchart.ExecuteBlock("Start");
            Assert.IsType<WaitFrames>(block.ActiveCommand);
            // Two frames pass before the wait command hands over to the mail command.
            Engine.Frame();
            Engine.Frame();
            Assert.IsType<MailReceiveCallMethod>(block.ActiveCommand);

            // Raising a Mail on the dispatcher is the event the mail command waits for.
            FungusManager.Instance.EventDispatcher.Raise(new Mail());
            Engine.Frame();
            Engine.Frame();
            Assert.False(block.IsExecuting());
            // The option is the last command. After it the block stops, and its text appears as
            // the single menu entry.
            Assert.Equal("去见她", Assert.Single(wechat.options.Options).Text);
            Assert.Empty(Engine.CaughtExceptions);
        }

        [Fact]
        public void PhoneCallCommandsFollowThePlayerThroughTheCall()
        {
            // Registers the builder under the prefab path, so loading that path creates this
            // window.
            Engine.Assets[PrefabPath.UI_PhoneCallWindow] = BuildPhoneCallWindow;
            // SetField walks up the base types to find the private field, so fields declared on a
            // base command are found as well.
            SetField(Add<PhoneCallIncomingCommand>(), "characterName", "李秋");
            PhoneCallDialogCommand line = Add<PhoneCallDialogCommand>();
            SetField(line, "characterName", "李秋");
            SetField(line, "content", "你到了吗？");
            Add<PhoneCallHungupCommand>();

            flowchart.ExecuteBlock("Start");
            UIWindow window = UIController.Instance.ActiveUIPanel;
            Assert.IsType<UIPhoneCallWindow>(window);
            Assert.Equal("李秋", window.GetComponentByPath<Text>("Info/Name").text);
            // One second without answering: the incoming command keeps waiting for the player.
            Engine.RunFor(1);
            Assert.IsType<PhoneCallIncomingCommand>(block.ActiveCommand);

            Click("AnswerButton");
            Engine.RunFor(2);
            Assert.IsType<PhoneCallDialogCommand>(block.ActiveCommand);
            Assert.Equal("你到了吗？", window.GetComponentByPath<Text>("PhoneCallDialog/ContentText").text);

            // After the dialog line is dismissed, two frames pass before the hang-up command is
            // active and its button is visible.
            Click("DialogContinueButton");
            Engine.Frame();
            Engine.Frame();
            Assert.IsType<PhoneCallHungupCommand>(block.ActiveCommand);
            Assert.True(window.transform.Find("HangupButton").gameObject.activeSelf);

            Click("HangupButton");
            Engine.Frame();
            Engine.Frame();
            Assert.False(block.IsExecuting());
            // Hanging up closes the call window, so no panel is left active.
            Assert.Null(UIController.Instance.ActiveUIPanel);
            PhoneCallRecord record = Assert.Single(PhoneCallDataManager.Instance.Records.DataDict.Values);
            // The call is stored as one record whose single line is the speaker's name and the
            // text joined by a full-width colon.
            Assert.Equal("李秋：你到了吗？", Assert.Single(record.Lines));
            // The new record raises the red mark.
            Assert.True(PhoneCallDataManager.Instance.ShowRed());
            Assert.Empty(Engine.CaughtExceptions);
        }
    }
}
