/*
 * Exercises the overlay window controllers with window prefabs built in code. Each prefab carries
 * a CanvasGroup, a FadeTransition and a TestWindow, whose non-public fields are set by reflection.
 * The stacked controller is expected to keep the lower window and bring it back when the top one
 * hides. The single controller is expected to hide the current window when another is shown and to
 * restore nothing. A third test sends the Escape key through AndroidBackwardsNavigationController.
 * The registered window controller handles the first press, and the unhandled event fires only
 * when it has nothing left to close.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using ZALVITIX.Mobile;

namespace Tests.Mobile
{
    public class OverlayWindowTests : EngineTest
    {
        /// <summary>
        /// Takes its ID from a serialized field, so this one class serves as both prefab A and
        /// prefab B.
        /// </summary>
        public class TestWindow : OverlayWindowBase
        {
            [SerializeField] private string _id;
            public override string WindowID => _id;
            public override bool CanUserDismiss => true;
        }

        /// <summary>
        /// Walks up the type chain because GetField on a derived type does not return private
        /// fields declared on its base classes. A field name that no type declares is silently
        /// ignored.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
        }

        private static GameObject WindowPrefab(string id)
        {
            return Engine.BuildAsset(() =>
            {
                var go = new GameObject(id);
                var canvasGroup = go.AddComponent<CanvasGroup>();
                var fade = go.AddComponent<FadeTransition>();
                Set(fade, "_canvasGroup", canvasGroup);
                var window = go.AddComponent<TestWindow>();
                Set(window, "_id", id);
                // The same CanvasGroup is both the window's content group and the fade's target,
                // so the alpha checked later reflects the transition.
                Set(window, "_contentCanvasGroup", canvasGroup);
                Set(window, "_transitionAnimator", fade);
                return go;
            });
        }

        private static T CreateController<T>(System.Func<BaseOverlayWindowController.Settings, T> create) where T : BaseOverlayWindowController
        {
            var container = new GameObject("Windows");
            var controller = create(new BaseOverlayWindowController.Settings
            {
                WindowContainer = container.transform,
                RaycastBlocker = new GameObject("Blocker"),
            });
            // Both prefabs are registered under their WindowIDs before any test shows a window by
            // name.
            controller.RegisterWindowPrefab(WindowPrefab("A"));
            controller.RegisterWindowPrefab(WindowPrefab("B"));
            return controller;
        }

        [Fact]
        public void Stacked_ShowsOnTop_AndRestoresTheWindowBeneathWhenTheTopIsHidden()
        {
            var controller = CreateController(s => new StackedOverlayWindowController(s));
            controller.ShowWindow("A");
            controller.ShowWindow("B");
            // Running the engine forward lets the fade transitions finish before the windows are
            // inspected.
            Engine.RunFor(1);
            Assert.Equal("B", controller.CurrentWindow.WindowID);
            var windows = GameObject.Find("Windows").GetComponentsInChildren<TestWindow>();
            // In the stacked controller, A is still present under B but no longer showing.
            Assert.False(System.Array.Find(windows, w => w.WindowID == "A").IsShowing);

            controller.HideWindow("B");
            Engine.RunFor(1);
            Assert.Equal("A", controller.CurrentWindow.WindowID);
            // An alpha of 1 shows that A was faded back in, not merely made current again.
            Assert.Equal(1f, System.Array.Find(windows, w => w.WindowID == "A").GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void Single_HidesTheCurrentWindowWhenAnotherIsShown_AndRestoresNothing()
        {
            var controller = CreateController(s => new SingleOverlayWindowController(s));

            controller.ShowWindow("A");
            controller.ShowWindow("B");
            Engine.RunFor(1);
            Assert.Equal("B", controller.CurrentWindow.WindowID);
            controller.HideWindow("B");
            Engine.RunFor(1);

            Assert.False(controller.IsShowingWindow);
            // Both window instances are checked, so the single controller must not have silently
            // re-shown A.
            Assert.All(GameObject.Find("Windows").GetComponentsInChildren<TestWindow>(), w => Assert.False(w.IsShowing));
        }

        [Fact]
        public void BackButton_AsksEachNavigator_AndReportsAPressNoneHandled()
        {
            // The platform is set to Android before the navigation controller is built.
            Application.platform = RuntimePlatform.Android;
            var screens = CreateController(s => new StackedOverlayWindowController(s));
            var navigation = new AndroidBackwardsNavigationController();
            navigation.RegisterBackwardsNavigator(screens);
            int unhandled = 0;
            navigation.UnhandledBackwardsNavigationEvent += () => unhandled++;
            screens.ShowWindow("A");
            Engine.RunFor(1);

            // The first Escape closes window A through the registered screens controller, so the
            // unhandled counter stays at 0. The second Escape finds no window to close and raises
            // UnhandledBackwardsNavigationEvent once.
            Input.PressKey(KeyCode.Escape);
            Engine.Frame();
            Assert.False(screens.IsShowingWindow);
            Assert.Equal(0, unhandled);

            Input.PressKey(KeyCode.Escape);
            Engine.Frame();
            Assert.Equal(1, unhandled);
            navigation.Dispose();
        }
    }
}
