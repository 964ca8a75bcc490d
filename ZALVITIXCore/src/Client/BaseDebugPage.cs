/*
 * Base for immediate-mode debug pages that can nest child pages. Each page keeps its own list of
 * children, shows their titles as a one-row selection grid, and draws whichever child is selected
 * beneath it. Subclasses implement Draw and usually call DrawCompleteDebugPage from it, which
 * makes the tree recursive because a child's Draw can draw its own grid. Children are registered
 * with AddDebugPage, which rebuilds the grid labels after each addition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Client
{
    public abstract class BaseDebugPage
    {
        public abstract string Title { get; }

        List<BaseDebugPage> _debugPages = new List<BaseDebugPage>();
        string[] _debugPageDescriptors = new string[] { };

        int _currentPageSelectedIdx = 0;
        BaseDebugPage _currentPageSelected;

        public abstract void Draw();

        public void AddDebugPage(BaseDebugPage debugPage)
        {
            // Titles act as keys: null is ignored, and a second page with the same Title is
            // silently dropped even if it is a different object.
            if (debugPage != null && !_debugPages.Exists(p => p.Title == debugPage.Title)) {
                _debugPages.Add(debugPage);
                UpdatePages();
            }
        }

        protected void DrawCompleteDebugPage()
        {
            if (_debugPages != null && _debugPages.Count > 0) {
                GUILayout.Space(2);
                DrawDebugPageGrid();
            }
            GUILayout.Space(4);
            DrawDebugPage();
        }

        protected void DrawDebugPageGrid()
        {
            // Passing the descriptor count as xCount puts every title in a single row; the
            // returned index differs from the stored one only when the user clicks another cell.
            int currentIdx = GUILayout.SelectionGrid(_currentPageSelectedIdx, _debugPageDescriptors, _debugPageDescriptors.Length, new GUILayoutOption[1]{GUILayout.Height(60)});
            if (currentIdx != _currentPageSelectedIdx) {
                currentIdx = Mathf.Clamp(currentIdx, 0, _debugPages.Count - 1);
                _currentPageSelectedIdx = currentIdx;
                _currentPageSelected = _debugPages[currentIdx];
            }
        }

        protected void DrawDebugPage()
        {
            if (_currentPageSelected != null) {
                _currentPageSelected.Draw();
            }
        }

        protected void DrawTextArea(string debugOut)
        {
            GUILayout.TextArea(debugOut);
        }

        protected bool DrawButton(string _debugOut)
        {
            if (GUILayout.Button(_debugOut)) {
                return true;
            }
            else {
                return false;
            }
        }

        protected void AddDebugPage(params BaseDebugPage[] debugPages)
        {
            foreach (var debugPage in debugPages) {
                AddDebugPage(debugPage);
            }
        }

        private void UpdatePages()
        {
            _debugPageDescriptors = new string[_debugPages.Count];
            for (int i = 0; i < _debugPages.Count; ++i) {
                _debugPageDescriptors[i] = _debugPages[i].Title;
            }
            // Only the first registration picks a selection; because the index starts at 0, that
            // is the first page added, and later additions leave the current choice alone.
            if (_currentPageSelected == null) {
                _currentPageSelected = _debugPages[_currentPageSelectedIdx];
            }
        }
    }
}
