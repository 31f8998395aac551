// Stand-in for the Unity engine's scene and lifecycle: the scene's roots, activation with
// Awake/OnEnable/OnDisable, Start/Update each frame, coroutines, deferred Destroy, Instantiate and
// messages found by name. PlayerLoop drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        internal static bool loaded;

        internal static void Reset()
        {
            roots.Clear();
            behaviours.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            loaded = false;
        }

        internal static void AddRoot(GameObject go)
        {
            roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        /// <summary>Every object of the scene, depth first in creation order.</summary>
        internal static List<GameObject> AllObjects(bool includeInactive)
        {
            var list = new List<GameObject>();
            foreach (var root in roots.ToArray())
            {
                if (includeInactive || root.activeSelf)
                {
                    Collect(root, includeInactive, list.Add);
                }
            }
            return list;
        }

        internal static void Collect(GameObject go, bool includeInactive, Action<GameObject> action)
        {
            action(go);
            foreach (var child in go.transform.children.ToArray())
            {
                if (includeInactive || child.gameObject.activeSelf)
                {
                    Collect(child.gameObject, includeInactive, action);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            Serializer.FillNullFields(c, 0);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (loaded && go.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Message(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Message(mb, "OnDisable");
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelf == value)
            {
                return;
            }
            bool before = go.activeInHierarchy;
            go.SetActiveFlag(value);
            HierarchyMaybeChanged(go, before);
        }

        internal static void HierarchyMaybeChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (!loaded || before == after)
            {
                return;
            }
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (after)
                {
                    Wake(mb);
                }
                else
                {
                    Sleep(mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loaded && b is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
            {
                if (mb.enabled)
                {
                    Wake(mb);
                }
                else
                {
                    Sleep(mb);
                }
            }
        }

        /// <summary>Calls the named method (any access level, most derived first) if the object has one.</summary>
        internal static bool Message(MonoBehaviour mb, string name, params object[] args)
        {
            var key = (mb.GetType(), name, args.Length);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = mb.GetType(); t != null && method == null; t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == args.Length)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                messages[key] = method;
            }
            if (method == null)
            {
                return false;
            }
            Guard(() =>
            {
                var result = method.Invoke(mb, args);
                if (result is IEnumerator routine)
                {
                    StartCoroutine(mb, routine);
                }
            });
            return true;
        }

        /// <summary>Runs script code; an exception is printed as one line and the frame goes on.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                var trace = new System.Diagnostics.StackTrace(e, true);
                var frame = trace.FrameCount > 0 ? trace.GetFrame(0) : null;
                var method = frame?.GetMethod();
                var place = method == null ? "?" : method.DeclaringType?.Name + "." + method.Name;
                PlayerLoop.Output.WriteLine("Error: " + e.GetType().Name + ": " + e.Message + " at " + place);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            bool more = false;
            Guard(() => more = routine.MoveNext());
            if (more)
            {
                coroutines.Add(co);
            }
            return co;
        }

        internal static void Destroy(Object obj)
        {
            if (!Object.IsNull(obj))
            {
                toDestroy.Add(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, true, all.Add);
                foreach (var o in all)
                {
                    foreach (var c in o.components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                roots.Remove(go);
                foreach (var o in all)
                {
                    o.destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Sleep(mb);
                if (mb.awoken)
                {
                    Message(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original is Component comp ? comp.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var clone = CloneObject(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    Serializer.CopyFields(from, pair.Value, map);
                    Serializer.FillNullFields(pair.Value, 0);
                }
            }
            clone.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
            }
            // The rotation is set as the local rotation, while Unity's Instantiate takes a
            // world-space rotation; the two give the same result only when the parent is not
            // rotated.
            if (rotation.HasValue)
            {
                clone.transform.localRotation = rotation.Value;
            }
            behaviours.AddRange(clone.GetComponentsInChildren<MonoBehaviour>(true));
            if (loaded && clone.activeInHierarchy)
            {
                HierarchyMaybeChanged(clone, false);
            }
            return (T)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            bool rect = source.transform is RectTransform;
            var clone = rect ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            RemoveRoot(clone);
            clone.SetActiveFlag(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;
            var t = clone.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (rect)
            {
                var from = (RectTransform)source.transform;
                var to = (RectTransform)t;
                to.anchorMin = from.anchorMin;
                to.anchorMax = from.anchorMax;
                to.anchoredPosition = from.anchoredPosition;
                to.offsetMin = from.offsetMin;
                to.offsetMax = from.offsetMax;
            }
            foreach (var c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabled = b.enabled;
                }
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CloneObject(child.gameObject, map);
                childClone.transform.SetParent(t, false);
            }
            return clone;
        }

        /// <summary>Wakes every active object of the scene built so far, in creation order.</summary>
        internal static void Load()
        {
            loaded = true;
            // Behaviours wake in the order they were added, one after another, so the order
            // between objects is fixed here; Unity promises no order for Awake and OnEnable
            // between different objects, so a script that passes here may still rely on an order
            // Unity does not keep.
            foreach (var mb in behaviours.ToArray())
            {
                Wake(mb);
            }
        }

        internal static void Frame()
        {
            Time.time += Time.deltaTime;
            var snapshot = behaviours.ToArray();
            foreach (var mb in snapshot)
            {
                if (!mb.destroyed && !mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Message(mb, "Start");
                }
            }
            foreach (var mb in snapshot)
            {
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled)
                {
                    Message(mb, "Update");
                }
            }
            foreach (var co in coroutines.ToArray())
            {
                bool more = false;
                if (!co.stopped && !co.owner.destroyed && co.owner.gameObject.activeInHierarchy)
                {
                    // The value a routine yields is never read, so every yield waits exactly one
                    // frame, whatever object it returns; in Unity a yielded wait object or nested
                    // routine holds the coroutine until its time has passed or the inner routine
                    // has ended.
                    Guard(() => more = co.routine.MoveNext());
                }
                if (!more)
                {
                    coroutines.Remove(co);
                }
            }
            EndOfFrame();
            Input.EndFrame();
        }

        internal static void EndOfFrame()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var obj in list)
                {
                    DestroyNow(obj);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>Sends a message to every awake behaviour of the scene.</summary>
        internal static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.awoken)
                {
                    Message(mb, name, args);
                }
            }
        }
    }
}
