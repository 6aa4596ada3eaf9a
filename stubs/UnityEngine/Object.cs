// Stand-in for the Unity engine (UnityEngine), which does not run here: not the real engine.
// Objects, components and the hierarchy, with the life cycle Unity gives them and the filling
// of what a scene file would hold (see ../../README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool _destroyed;

        public static implicit operator bool(Object o) => o is not null && !o._destroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.Clone(null);
            // Anything other than a GameObject comes back as the same instance, whereas Unity's
            // Instantiate makes a copy of any Object.
            return original;
        }

    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool inScene;
        private readonly Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool in_scene)
        {
            this.name = name;
            inScene = in_scene;
            _transform = new RectTransform();
            _transform.Attach(this);
            components.Add(_transform);
            if (in_scene) Engine.roots.Add(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => inScene && !_destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now) Activate();
            else if (was && !now) Deactivate();
        }

        // 在层级中变为激活：先 Awake，再 OnEnable（父在子前）
        internal void Activate()
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b) b.Enter();
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.active) child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.active) child.gameObject.Deactivate();
            foreach (var c in components.ToArray())
                if (c is Behaviour b) b.Leave();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Scene.Fill(c);
            if (activeInHierarchy && c is Behaviour b) b.Enter();
            return c;
        }

        // 场景里没有的组件：补上一个（场景文件本该有它）
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            var found = components.FirstOrDefault(type.IsInstanceOfType);
            if (found != null) return found;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return null;
            // Unity returns null for a missing component; this stub adds one instead.
            return AddComponent(type);
        }

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name + "(Clone)", true);
            copy.active = active;
            foreach (var c in components)
                if (!(c is Transform)) copy.AddComponent(c.GetType());
            foreach (var child in transform.children)
                child.gameObject.Clone(copy.transform);
            if (parent != null) copy.transform.SetParent(parent);
            return copy;
        }

        internal void DestroyTree()
        {
            if (activeInHierarchy) Deactivate();
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyTree();
            transform.SetParent(null);
            Engine.roots.Remove(this);
            _destroyed = true;
        }

        internal string Path => transform.parent == null ? name : transform.parent.gameObject.Path + "/" + name;
    }

    public class Component : Object
    {
        private GameObject _game_object;
        internal void Attach(GameObject go) => _game_object = go;
        public GameObject gameObject => _game_object;
        public Transform transform => _game_object.transform;
        public override string name { get => _game_object.name; set => _game_object.name = value; }
        public T GetComponent<T>() => _game_object.GetComponent<T>();
        public Component GetComponent(Type type) => _game_object.GetComponent(type);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => children.Count;

        /// <summary>
        /// There are no world positions here, so world_position_stays is ignored, whereas Unity
        /// adjusts the local position to keep the world position when it is true.
        /// </summary>
        public void SetParent(Transform parent, bool world_position_stays = true)
        {
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            _parent = parent;
            if (parent != null) parent.children.Add(this);
            else if (gameObject.inScene) Engine.roots.Add(gameObject);
            bool now = gameObject.activeInHierarchy;
            if (!was && now) gameObject.Activate();
            else if (was && !now) gameObject.Deactivate();
        }

        // 超出已有子节点时补上空子节点（场景文件本该有它们）
        public Transform GetChild(int index)
        {
            // Unity throws for an index at or past childCount, but this stub creates the missing
            // children instead.
            while (children.Count <= index)
                new GameObject(gameObject.name + "_" + children.Count).transform.SetParent(this);
            return children[index];
        }

    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool awoken, started, onEnabled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!gameObject.activeInHierarchy) return;
                if (value) Enter(); else Leave();
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

        internal void Enter()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
                if (!gameObject.activeInHierarchy) return;
            }
            if (_enabled && !onEnabled)
            {
                onEnabled = true;
                OnEnterEnabled();
                Engine.Call(this, "OnEnable");
            }
        }

        internal void Leave()
        {
            if (!onEnabled) return;
            onEnabled = false;
            Engine.Call(this, "OnDisable");
            OnLeaveEnabled();
        }

        internal virtual void OnEnterEnabled() { }
        internal virtual void OnLeaveEnabled() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }

        /// <summary>
        /// Setting enabled to false also stops this behaviour's coroutines here, whereas Unity
        /// stops them only when the GameObject is deactivated or destroyed.
        /// </summary>
        internal override void OnLeaveEnabled() => Engine.StopCoroutines(this);
    }

    // 场景文件的替代：组件加入时，给仍为空的公开引擎类型字段建一个以字段命名的子节点
    internal static class Scene
    {
        internal static void Fill(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(c) != null) continue;
                var t = f.FieldType;
                if (t == typeof(GameObject))
                {
                    f.SetValue(c, Child(c, f.Name).gameObject);
                }
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    f.SetValue(c, Child(c, f.Name).gameObject.GetComponent(t));
                }
                else if (t.IsArray && typeof(Object).IsAssignableFrom(t.GetElementType()))
                {
                    var arr = Array.CreateInstance(t.GetElementType(), 1);
                    arr.SetValue(Resources.Blank(t.GetElementType(), f.Name + "0"), 0);
                    f.SetValue(c, arr);
                }
            }
        }

        private static Transform Child(Component c, string name)
        {
            var go = new GameObject(name, true);
            go.transform.SetParent(c.transform);
            return go.transform;
        }
    }
}
