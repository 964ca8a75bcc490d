using UnityEngine;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// A thingy allows the user to override Unity settings that need to be FASTER NOW SMH.
    /// </summary>
    public class EditorOnlySettings : MonoBehaviour
    {
        [SerializeField]
        [Range(0, 10)]
        private float _overrideTimeScale = 1;

        [SerializeField]
        private bool _EnableRunInBackground;

        private void Awake()
        {
            if (Application.isEditor)
                Application.runInBackground = _EnableRunInBackground;
        }

        //Set time ONLY in editor
        private void OnValidate()
        {
            if (Application.isEditor)
                Time.timeScale = _overrideTimeScale;
        }
    }
}
