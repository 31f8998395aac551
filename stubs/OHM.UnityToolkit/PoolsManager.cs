// Replacement for the studio toolkit's PoolsManager: every call makes a fresh clone (no reuse, so no
// listener is carried over); releasing destroys.
using System.Collections.Generic;
using UnityEngine;

namespace OHM.UnityToolkit.Pooling
{
    public static class PoolsManager
    {
        static readonly HashSet<GameObject> made = new HashSet<GameObject>();

        static PoolsManager()
        {
            PlayerLoop.Resetting += made.Clear;
        }

        public static T InstantiatePrefab<T>(T prefab, Transform parent) where T : Component
        {
            var instance = Object.Instantiate(prefab, parent);
            made.Add(instance.gameObject);
            return instance;
        }

        /// <summary>The position and rotation are local to the parent.</summary>
        public static T InstantiatePrefab<T>(T prefab, Transform parent, Vector3 position, Quaternion rotation = default(Quaternion), bool worldPositionStays = true) where T : Component
        {
            var instance = InstantiatePrefab(prefab, parent);
            instance.transform.localPosition = position;
            instance.transform.localRotation = rotation.w == 0 ? Quaternion.identity : rotation;
            return instance;
        }

        public static void ReleaseObject(GameObject instance)
        {
            made.Remove(instance);
            Object.Destroy(instance);
        }

        public static void ReleaseAllPooledChildren(Transform parent)
        {
            made.RemoveWhere(go => !go);
            foreach (Transform child in parent)
            {
                if (made.Contains(child.gameObject))
                {
                    ReleaseObject(child.gameObject);
                }
            }
        }
    }
}
