/*
 * Captures the camera's local position and orthographic size and writes them back onto a camera on
 * restore, with the position taken relative to the camera's parent.
 */
using UnityEngine;

namespace ALDELIX
{
    [System.Serializable]
    public class CameraInfo
    {
        public Vector3 position;
        public float orthographicSize;  //orthographic模式下的摄像机大小

        public CameraInfo(Camera camera)
        {
            position = camera.transform.localPosition;
            orthographicSize = camera.orthographicSize;
        }

        public void Restore(Camera camera)
        {
            camera.transform.localPosition = position;
            camera.orthographicSize = orthographicSize;
        }
    }
}
