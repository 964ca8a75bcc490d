using UnityEngine;

namespace PELRIMEX.Adapter
{
    /// <summary>
    /// Scene component of the "AVGPlatform" object; PELRIMEXClient finds it in the loaded scene and keeps the reference.
    /// </summary>
    public class AVGPlatformAdapter : MonoBehaviour
    {
    }
}
