// Stand-in for Unity's Object, GameObject, Component, Behaviour, MonoBehaviour and Transform:
// a plain engine written for this project so that the game's scripts run without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        // 破棄はフレームの終わりに行われる
        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var t = (target as GameObject ?? (target as Component).gameObject).transform;
            while (t.parent) t = t.parent;
            t.gameObject.kept = true;
        }

        /// <summary>
        /// Only a GameObject can be passed here, and a component throws InvalidCastException. Unity
        /// instead clones the component's GameObject and returns the copied component. A field is
        /// copied only if it is public, writable and not declared on Object, so private fields that
        /// Unity would serialize keep their defaults in the clone.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var clone = Clone((GameObject)original, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Transform || pair.Key is GameObject) continue;
                foreach (var f in pair.Key.GetType().GetFields().Where(f => !f.IsStatic && !f.IsInitOnly && f.DeclaringType != typeof(Object)))
                    f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map));
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(parent ? src.name : src.name + "(Clone)") { tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.parent = parent;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            foreach (var c in src.components.Skip(1)) map[c] = go.AddComponent(c.GetType());
            foreach (var child in src.transform.children) Clone(child.gameObject, go.transform, map);
            return go;
        }

        // 参照は複製先の階層の中なら複製に付け替える。配列とリストは複製する
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                if (a.Rank == 1) for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(CopyValue(e, map));
                return copy;
            }
            return v;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public T GetComponentInParent<T>() where T : class =>
            GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        // そのメソッドを持つ全てのコンポーネントで呼び出す
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToArray()) Engine.Call(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            var parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var found = Engine.objects.Where(o => o.name == parts[0] && !(name.StartsWith("/") && o.transform.parent));
            foreach (var part in parts.Skip(1))
                found = found.SelectMany(o => o.transform.children).Select(c => c.gameObject).Where(o => o.name == part);
            return found.FirstOrDefault();
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, while Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// This returns nothing, whereas Unity's StartCoroutine returns a Coroutine that can later
        /// be passed to StopCoroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type argument is ignored, and AddComponent never reads this attribute, so required
        /// components are not added automatically as they are in Unity.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        // 親を変えてもローカルの位置と回転はそのまま
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position and rotation instead. An object
            // reparented here therefore moves along with its new parent.
            set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
        }

        public Vector3 position
        {
            get => parent ? parent.rotation * localPosition + parent.position : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            if (worldPosition - position != Vector3.zero) rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
    }
}
