/*
 * ScriptableObject that lists ThemeUiElement prefabs and indexes them by Id in a dictionary
 * rebuilt whenever the asset is enabled. RequestUiElement looks a prefab up by id, logging a
 * warning and returning null for an unknown one.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace ZALVITIX.GraphicNovel.UI
{
    // Asset that carries all ui prefabs
    [CreateAssetMenu(fileName = "PrefabData", menuName = "Ui Theme/Prefab Data")]
    public class UiPrefabData : ScriptableObject
    {
        [SerializeField]
        private ThemeUiElement[] _themeUiPrefabs;

        private Dictionary<string, ThemeUiElement> _lookupDictionary;

        #region API

        private void OnEnable()
        {
            CreateLookupDictionary();
        }

        private void CreateLookupDictionary()
        {
            // The capacity matches the array length, or 0 when the array is unset.
            _lookupDictionary = new Dictionary<string, ThemeUiElement>(_themeUiPrefabs != null ? _themeUiPrefabs.Length : 0);

            if (_themeUiPrefabs != null && _themeUiPrefabs.Length > 0)
            {
                foreach (var themeUiPrefab in _themeUiPrefabs)
                {
                    // Empty or missing IDs abort the whole build, and a repeated id makes
                    // Dictionary.Add throw, so every id must be set and unique.
                    if (string.IsNullOrEmpty(themeUiPrefab.Id))
                    {
                        throw new ArgumentNullException("ThemeUiElement " + themeUiPrefab.name + " has invalid Id: " + themeUiPrefab.Id);
                    }

                    _lookupDictionary.Add(themeUiPrefab.Id, themeUiPrefab);
                }
            }
        }

        /// <summary>
        /// Lookups depend on OnEnable having built the dictionary, so an id added to the array
        /// afterwards is found only after the asset is enabled again.
        /// </summary>
        public ThemeUiElement RequestUiElement(string Id)
        {
            ThemeUiElement element = null;

            if (!_lookupDictionary.TryGetValue(Id, out element))
            {
                Debug.LogWarning(this + " unknown ThemeUiElement with ID: " + Id);
            }

            return element;
        }

        #endregion
    }
}
