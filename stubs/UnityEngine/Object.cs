// Stand-in for UnityEngine.Object: names, destroyed-is-null semantics, Destroy, Instantiate (tree clone), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name;
        private static int _nextId;
        [NonSerialized] private int _id = ++_nextId;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

        public override int GetHashCode() { return _id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) FrameRunner.QueueDestroy(obj, Time.time + t);
        }

        internal virtual void DestroyNow() { _destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._scene = SceneManagement.SceneManager.DontDestroyHandle;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject._all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go._components.Where(type.IsInstanceOfType));
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            T clone = (T)Instantiate((Object)original, parent);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        private static Object Instantiate(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                Type type = original.GetType();
                var copy = (Object)(IsEngineType(type) ? RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type, true));
                copy._id = ++_nextId;
                copy.name = original.name + "(Clone)";
                CopyFields(original, copy, type, map);
                return copy;
            }
            GameObject root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            root._scene = SceneManagement.SceneManager.ActiveHandle;
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c) CopyFields(c, pair.Value, c.GetType(), map);
            }
            if (parent != null) root.transform.SetParent(parent, false);
            root.Activate();
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            map[src] = go;
            foreach (Component c in src._components)
            {
                Component copy = c is Transform ? go.transform : go.AttachNew(c.GetType());
                if (c is RectTransform && !(copy is RectTransform)) copy = go.ReplaceTransformWithRect();
                map[c] = copy;
            }
            foreach (Transform child in src.transform._children)
            {
                CloneTree(child.gameObject, map).transform.SetParentRaw((Transform)map[src.transform]);
            }
            return go;
        }

        private static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>Copies what Unity serializes, honouring ISerializationCallbackReceiver.</summary>
        private static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly && !IsEngineType(t)) continue;
                    if (!IsEngineType(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (TryClone(f.GetValue(src), map, out object value)) f.SetValue(dst, value);
                }
            }
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static bool TryClone(object value, Dictionary<object, object> map, out object result)
        {
            result = value;
            // A null field of a serializable class type stays null in the clone, while Unity's
            // default serializer fills such a field with a new instance.
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out object mapped)) result = mapped;
                return true;
            }
            if (value is Delegate) return false;
            // The map keeps shared and cyclic references among plain serializable objects shared
            // in the clone. Unity's default serializer copies each reference inline, so two fields
            // naming one instance get two separate copies in a Unity clone.
            if (map.TryGetValue(value, out result)) return true;
            Type type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryClone(array.GetValue(i), map, out object e)) copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    if (TryClone(item, map, out object e)) list.Add(e);
                }
                result = list;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) && !IsEngineType(type)) return false;
            result = RuntimeHelpers.GetUninitializedObject(type);
            map[value] = result;
            CopyFields(value, result, type, map);
            return true;
        }
    }
}
