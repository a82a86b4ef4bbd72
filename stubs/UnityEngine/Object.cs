// Stand-in for the Unity engine's object model (no rendering): objects, game objects, components,
// behaviours and transforms, as far as the game's scripts use them. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        /// <summary>
        /// Equals compares references only, so a destroyed object does not Equals null here, while
        /// Unity's Equals follows the same null rule as ==.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null) && !Engine.destroyQueue.Contains(obj))
                Engine.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Only a GameObject is accepted here, and a component throws on the cast; Unity also takes
        /// a component and keeps its game object.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            ((GameObject)obj).keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform src = Root(original).transform;
            T clone = Clone(original, null);
            Transform t = Root(clone).transform;
            t.position = src.position;
            t.eulerAngles = src.eulerAngles;
            return Finish(clone);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Finish(Clone(original, parent));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            T clone = Clone(original, parent);
            Transform t = Root(clone).transform;
            t.position = position;
            t.rotation = rotation;
            return Finish(clone);
        }

        static GameObject Root(Object o) { return o as GameObject ?? (o as Component).gameObject; }

        static T Finish<T>(T clone) where T : Object
        {
            Engine.Refresh(Root(clone));
            return clone;
        }

        /// <summary>
        /// Clones the whole tree under the original's object and points every reference into that
        /// tree at its clone. Scripts keep their serialized (public) fields; the rest start anew.
        /// </summary>
        static T Clone<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            Engine.suspended++;
            GameObject copy = CloneTree(Root(original), map);
            copy.name = Root(original).name + "(Clone)";
            foreach (Object c in map.Values.ToList())
            {
                if (c is MonoBehaviour)
                    foreach (FieldInfo f in ScriptFields(c.GetType()))
                        f.SetValue(c, Remap(f.GetValue(c), map));
            }
            if (parent != null)
                copy.transform.SetParent(parent, false);
            Engine.suspended--;
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src, map);
            foreach (Transform child in src.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        internal static Component CloneComponent(Component c)
        {
            Component copy;
            if (c is MonoBehaviour)
            {
                copy = (Component)Activator.CreateInstance(c.GetType(), true);
                foreach (FieldInfo f in ScriptFields(c.GetType()))
                    f.SetValue(copy, f.GetValue(c));
                ((Behaviour)copy).isEnabled = ((Behaviour)c).isEnabled;
            }
            else
            {
                copy = (Component)c.MemberwiseClone();
                if (copy is Behaviour b)
                    b.live = b.started = false;
                copy.OnCloned();
            }
            copy.destroyed = false;
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static IEnumerable<FieldInfo> ScriptFields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                // Only public instance fields of the kinds Serialized allows are copied. Unity
                // also copies private fields marked SerializeField and fields of serializable
                // classes and structs from other namespaces. Here those fields keep what the
                // constructor gives them.
                for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                        .Where(f => Serialized(f.FieldType)));
                fieldCache[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray)
                return Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serialized(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object c) ? c : o;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList l && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in l)
                    copy.Add(Remap(e, map));
                return copy;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        internal bool keep;
        string objectTag = "Untagged";

        /// <summary>With typeof(RectTransform), a UI object.</summary>
        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            // Of the component types passed, only RectTransform is looked at, and it replaces the
            // plain Transform. Any other type is ignored, while Unity adds every listed component.
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
        }

        // A clone of src with clones of its components (the tree is linked by the caller).
        internal GameObject(GameObject src, Dictionary<Object, Object> map)
        {
            name = src.name;
            objectTag = src.objectTag;
            active = src.active;
            map[src] = this;
            foreach (Component c in src.components)
            {
                Component copy = CloneComponent(c);
                map[c] = copy;
                Attach(copy);
            }
            Engine.objects.Add(this);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && !isAsset)
                Engine.behaviours.Add(b);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any tag is stored here; Unity throws when the tag is not defined in its tag list.
        /// </summary>
        public string tag { get { return objectTag; } set { objectTag = value; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Sets the flag first, then OnEnable/OnDisable run on each behaviour (children included)
        /// whose active state changed.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>Depth first, this object first; inactive children are skipped.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(GetComponents<T>());
            foreach (Transform child in transform.children)
                if (child.gameObject.activeSelf)
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        /// <summary>Calls the named method on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                Engine.Send(b, methodName, value);
        }

        public static GameObject Find(string name)
        {
            // Names are compared whole, so a path such as "a/b" finds nothing, while Unity's
            // GameObject.Find walks such a path through the hierarchy.
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        /// <summary>Lets an engine part copy what must not be shared with its clone.</summary>
        internal virtual void OnCloned() { }
        /// <summary>Per-frame work of engine parts (animations).</summary>
        internal virtual void Tick(float deltaTime) { }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        // Whether OnEnable has run last (rather than OnDisable).
        internal bool live;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                Engine.Refresh(gameObject);
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            c.Step();
            if (!c.done)
                Engine.coroutines.Add(c);
            return c;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Timer { owner = this, method = methodName, at = Time.time + time });
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPos;
        Vector3 localEuler;
        Vector3 scale = Vector3.one;

        internal override void OnCloned()
        {
            children = new List<Transform>();
            parentTransform = null;
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Only a direct child with exactly this name is found; Unity's Find also follows a path
        /// such as "a/b" into deeper children.
        /// </summary>
        public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }
        public Transform FindChild(string name) { return Find(name); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, euler = WorldEuler, lossy = lossyScale;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null)
                p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                eulerAngles = euler;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                scale = new Vector3(Div(lossy.x, ps.x), Div(lossy.y, ps.y), Div(lossy.z, ps.z));
            }
            Engine.Refresh(gameObject);
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Vector3 lossyScale
        {
            get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); }
        }

        Vector3 WorldEuler { get { return parentTransform == null ? localEuler : parentTransform.WorldEuler + localEuler; } }

        /// <summary>World values follow the parents' position, z rotation and scale (the game is 2D).</summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, o = position;
            // Only the z angle turns the point, and WorldEuler adds up the parents' Euler angles.
            // Unity composes full 3D rotations, so x or y angles give other results there.
            float a = WorldEuler.z * Mathf.Deg2Rad, x = p.x * s.x, y = p.y * s.y;
            return new Vector3(o.x + x * Mathf.Cos(a) - y * Mathf.Sin(a), o.y + x * Mathf.Sin(a) + y * Mathf.Cos(a), o.z + p.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 s = lossyScale, d = w - position;
            float a = -WorldEuler.z * Mathf.Deg2Rad;
            float x = d.x * Mathf.Cos(a) - d.y * Mathf.Sin(a), y = d.x * Mathf.Sin(a) + d.y * Mathf.Cos(a);
            return new Vector3(s.x == 0 ? 0 : x / s.x, s.y == 0 ? 0 : y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public Vector3 eulerAngles
        {
            get { return Normalize(WorldEuler); }
            set { localEuler = parentTransform == null ? value : value - parentTransform.WorldEuler; }
        }
        public Vector3 localEulerAngles { get { return Normalize(localEuler); } set { localEuler = value; } }
        public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }
        public Quaternion localRotation { get { return Quaternion.Euler(localEulerAngles); } set { localEuler = value.eulerAngles; } }

        public void Rotate(float x, float y, float z) { localEuler += new Vector3(x, y, z); }

        static Vector3 Normalize(Vector3 e) { return new Vector3(Angle(e.x), Angle(e.y), Angle(e.z)); }
        static float Angle(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
