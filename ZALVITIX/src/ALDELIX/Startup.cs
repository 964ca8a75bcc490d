/*
 * Sets up logging at launch. It keeps this object and the optional debug console across scene
 * loads, lets only errors and exceptions through Unity's logger, and hides the console.
 */
using UnityEngine;

namespace ALDELIX
{
    public class Startup : MonoBehaviour
    {
        [SerializeField]
        private GameObject goDebugConsoleManager;

        void Awake()
        {
            DontDestroyOnLoad(this);
            if (goDebugConsoleManager != null)
                DontDestroyOnLoad(goDebugConsoleManager);
            UnityEngine.Debug.unityLogger.filterLogType = LogType.Error;
            DebugUtil.SetLogMask(E_LogLevel.ERROR);
            if (goDebugConsoleManager != null)
                goDebugConsoleManager.SetActive(false);
        }

        void Start()
        {
        }

        void Update()
        {
        }
    }
}
