/*
 * Asset that maps a device-generation string to a canvas offset override. The serialized list is
 * copied into a dictionary whenever the asset is enabled or validated in the editor, and
 * GetLayoutOverride reads only from that dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.UI
{

    [CreateAssetMenu(fileName = "IOS Custom UI Layout", menuName = "Device Ui Layout/IOS Custom Layout")]
    public class CustomIosUiLayoutData : ScriptableObject
    {
        [Serializable]
        public class IosUiLayoutOverride
        {
            public string DeviceGeneration;
            public RectTransformOffset CanvasOffset;
        }
        [SerializeField]
        private List<IosUiLayoutOverride> _iosUiLayoutOverrides;

        private Dictionary<string, IosUiLayoutOverride> _iosLayoutDictionary;

        public IosUiLayoutOverride GetLayoutOverride(string deviceGeneration)
        {
            IosUiLayoutOverride ret;
            // When no entry exists, TryGetValue leaves ret at null, so callers get null and
            // nothing is logged. A null deviceGeneration throws ArgumentNullException.
            if (_iosLayoutDictionary.TryGetValue(deviceGeneration, out ret))
            {
                Debug.Log("Overriding default UI layout for custom layout of " + deviceGeneration);
            }
            return ret;
        }

        private void OnEnable()
        {
            UpdateDictionary();
        }

        private void OnValidate()
        {
            UpdateDictionary();
        }

        private void UpdateDictionary()
        {
            // A fresh dictionary on each rebuild, so entries removed from the list do not linger.
            _iosLayoutDictionary = new Dictionary<string, IosUiLayoutOverride>();

            if (_iosUiLayoutOverrides != null && _iosUiLayoutOverrides.Count > 0)
            {
                foreach (var iosUiLayoutOverride in _iosUiLayoutOverrides)
                {
                    // Add throws on a duplicate or null DeviceGeneration, which stops the rebuild
                    // partway.
                    _iosLayoutDictionary.Add(iosUiLayoutOverride.DeviceGeneration, iosUiLayoutOverride);
                }
            }
        }
    }
}
