/*
 * Keeps the active UiPrefabData in a static field and hands out prefabs by id, typed to the
 * caller's ThemeUiElement subclass. Init must run before GetPrefab.
 */
using System;

using UnityEngine;


namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    public static class PrefabManager
    {
        public static bool IsInitialized = false;
        static UiPrefabData _prefabData;

        public static void Init(UiPrefabData prefabData)
        {
            if (prefabData == null) throw new System.ArgumentNullException("prefabData");

            IsInitialized = true;
            _prefabData = prefabData;
        }

        #region API

        /// <summary>
        /// throws InvalidCastException if prefab doesn't exist or has invalid base type
        /// </summary>
        public static T GetPrefab<T>(string id)
            where T : ThemeUiElement
        {
            ThemeUiElement uiPrefab;
            
            // The as-cast yields null both for an unknown id and for a prefab of another type, so
            // either case ends in the exception below.
            uiPrefab = _prefabData.RequestUiElement(id) as T;

            if (uiPrefab == null)
            {
                throw new InvalidCastException("Prefab with id " + id + " is not of base type " + typeof(ThemeUiElement));
            }

            return (T)uiPrefab;
        }

        public static UiPrefabData PrefabData
        {
            get { return _prefabData; }
        }

        #endregion
    }
}
