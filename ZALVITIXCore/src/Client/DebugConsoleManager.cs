/*
 * MonoBehaviour that draws an immediate-mode debug console over the game. It shows a version label
 * in the bottom-right corner and a toggle button bottom-left. While enabled, it also draws a boxed
 * area showing a root DebugOverview page, whose children are the pages added through AddPage.
 * Awake creates that root and adds the logs page, so AddPage must be called after Awake. A
 * GameObject passed to SetRaycastBlocker is switched on while the console is open and off while it
 * is closed.
 */
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace ZALVITIX.Core.Client
{
    public class DebugConsoleManager : MonoBehaviour
    {
        string _buildNumber = string.Empty;

        BaseDebugPage _debugOverview;
        GameObject _uiRaycastBlocker;

        public bool IsEnabled { get; set; }

        public void AddPage(BaseDebugPage page)
        {
            _debugOverview.AddDebugPage(page);
        }

        public void SetRaycastBlocker(GameObject raycastBlocker)
        {
            _uiRaycastBlocker = raycastBlocker;
        }

        public void SetBuildNumber(string buildNumber)
        {
            _buildNumber = buildNumber;
        }

        void Awake()
        {
            _debugOverview = new DebugOverview();
            AddPage(new DebugLogs());
        }

        void OnGUI()
        {
            // Scrollbar sizes are recomputed from the screen size on every OnGUI pass using
            // integer division; for example, a 1080-pixel-wide screen gives 54-pixel-wide vertical
            // scrollbars.
            GUI.skin.verticalScrollbarThumb.fixedWidth = (float)(Screen.width / 20);
            GUI.skin.verticalScrollbar.fixedWidth = (float)(Screen.width / 20);
            GUI.skin.horizontalScrollbarThumb.fixedHeight = (float)(Screen.height / 20);
            GUI.skin.horizontalScrollbar.fixedHeight = (float)(Screen.height / 20);
            GUI.skin.textArea.fontSize = 36;
            GUI.skin.label.fontSize = 36;
            GUI.skin.button.fontSize = 24;

            // The label alignment is restored after the version label so that pages drawn later
            // keep the skin's previous alignment.
            var savedAlignment = GUI.skin.label.alignment;
            GUI.skin.label.alignment = TextAnchor.MiddleRight;
            // Until SetBuildNumber is called, the text ends with a bare dot, because _buildNumber
            // starts empty.
            GUI.Label(new Rect(Screen.width - 130, Screen.height - 30, 120, 30), Application.version + "." + _buildNumber);
            GUI.skin.label.alignment = savedAlignment;

            if (IsEnabled) {
                if (_uiRaycastBlocker != null) {
                    _uiRaycastBlocker.SetActive(true);
                }

                if (GUI.Button(new Rect(0, Screen.height - 50, 200, 50), "Close")) {
                    IsEnabled = false;
                }
                DrawDebugArea();
            } else {
                if (_uiRaycastBlocker != null) {
                    _uiRaycastBlocker.SetActive(false);
                }

                if (GUI.Button(new Rect(0, Screen.height - 50, 200, 50), "Debug")) {
                    IsEnabled = true;
                }
            }
        }


        void DrawDebugArea()
        {
            // Leaves a 5-pixel margin at the sides and 50 pixels at top and bottom; the bottom
            // strip is where the Close button sits.
            Rect debugArea = new Rect(5, 50, Screen.width - 10, Screen.height - 100);

            GUILayout.BeginArea(debugArea, GUI.skin.box);

            if (_debugOverview != null) {
                _debugOverview.Draw();
            }
        
            GUILayout.EndArea();
        }
    }
}
