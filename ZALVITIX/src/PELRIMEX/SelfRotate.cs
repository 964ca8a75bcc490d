/*
 * Spins its GameObject about a local axis at a frame-rate-independent speed in degrees per second.
 */
using UnityEngine;

namespace PELRIMEX
{
    public class SelfRotate : MonoBehaviour
    {
        public Vector3 axis = Vector3.forward;
        public float speed = 180.0f;

        // Update is called once per frame
        void Update()
        {
            transform.Rotate(axis, Time.deltaTime * speed, Space.Self);
        }
    }
}
