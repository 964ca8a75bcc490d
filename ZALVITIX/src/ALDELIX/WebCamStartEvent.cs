using System;
using UnityEngine;
using UnityEngine.Events;

namespace ALDELIX
{
    /// <summary>
    /// Raised with the camera texture once it delivers real frames.
    /// </summary>
    [Serializable]
    public class WebCamStartEvent : UnityEvent<WebCamTexture>
    {
    }
}
