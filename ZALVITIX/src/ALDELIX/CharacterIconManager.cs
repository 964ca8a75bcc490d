/*
 * Resolves a sprite for a key by looking up its Resources path in a map that is built on the first
 * call. A key absent from the map returns null without touching Resources.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ALDELIX
{
    public class CharacterIconManager : Singleton<CharacterIconManager>
    {
        private Dictionary<string, string> iconPath;

        #region JsonTool
        private void CreateIconPath()
        {
            iconPath = new Dictionary<string, string>();

            iconPath.Add(string.Empty, string.Empty);
        }
        #endregion

        public Sprite GetIconByPath(string name)
        {
            if (iconPath == null)
            {
                CreateIconPath();
            }

            Sprite icon;
            if (iconPath.ContainsKey(name))
            {
                // Resources.Load returns null when no sprite exists at the mapped path, so a
                // mapped key can still yield null.
                icon = Resources.Load<Sprite>(iconPath[name]);
                return icon;
            }
            return null;
        }
    }
}
