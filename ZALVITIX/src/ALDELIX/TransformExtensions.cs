using UnityEngine;

namespace ALDELIX
{
    /// <summary>
    /// Component lookups by child path, relative to a component's or object's transform. An empty
    /// path means the object itself; a path that names no child gives null.
    /// </summary>
    public static class TransformExtensions
    {
        private static Transform FindByPath(Transform root, string path)
        {
            return string.IsNullOrEmpty(path) ? root : root.Find(path);
        }

        public static T GetComponentByPath<T>(this Component self, string path) where T : Component
        {
            Transform target = FindByPath(self.transform, path);
            return target != null ? target.GetComponent<T>() : null;
        }

        public static T GetComponentByPath<T>(this GameObject self, string path) where T : Component
        {
            return self.transform.GetComponentByPath<T>(path);
        }

        /// <summary>
        /// The component of the object at the path, added first when it has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this Component self, string path = "") where T : Component
        {
            Transform target = FindByPath(self.transform, path);
            if (target == null)
            {
                return null;
            }
            T component = target.GetComponent<T>();
            return component != null ? component : target.gameObject.AddComponent<T>();
        }

        public static T GetOrAddComponent<T>(this GameObject self, string path = "") where T : Component
        {
            return self.transform.GetOrAddComponent<T>(path);
        }
    }
}
