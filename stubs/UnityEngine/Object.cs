// Stand-in for the Unity engine (not Unity itself): objects, components, messages, coroutines and
// the frame, with only the members that the game's scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null and converts to false, as in the engine.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Clones the hierarchy with its components; references inside it point at the clones.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var clones = new Dictionary<Object, Object>();
            // Unity names the root copy after the original plus "(Clone)"; here the copy keeps the
            // original's name unchanged.
            GameObject copy = original.Clone(clones);
            // Unity copies only serialized fields; this stub copies every instance field declared
            // on the script classes, private ones included.
            foreach (var pair in clones.Where(p => p.Key is MonoBehaviour))
            {
                for (var type = pair.Key.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value is Object o && clones.TryGetValue(o, out Object clone) ? clone : value);
                    }
                }
            }
            copy.transform.parent = parent;
            copy.Activate();
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => pendingDestroy.Add(obj);

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).persistent = true;

        public static Object FindObjectOfType(Type type) => FindObjectsOfType<Component>().FirstOrDefault(type.IsInstanceOfType);

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>
        /// Unity sends OnDisable and OnDestroy to destroyed scripts; this stub removes them without
        /// any message.
        /// </summary>
        internal static void DestroyPending()
        {
            foreach (var obj in pendingDestroy.ToList())
            {
                if (obj is Component component)
                {
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
                else
                {
                    ((GameObject)obj).Kill();
                }
            }
            pendingDestroy.Clear();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool persistent;

        public GameObject()
        {
            name = "New Game Object";
            objects.Add(this);
            transform = (Transform)Attach(typeof(Transform));
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            // Deactivating sends no OnDisable here, unlike Unity.
            active = value;
            if (value && !SceneManagement.SceneManager.loading)
                Activate();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component component = Attach(componentType);
            if (activeInHierarchy && !SceneManagement.SceneManager.loading)
                component.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal Component Attach(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>Awake once and OnEnable each time the object becomes active in the hierarchy.</summary>
        internal void Activate()
        {
            if (!activeInHierarchy)
                return;
            foreach (var component in components.ToList())
                component.Wake();
            foreach (var child in transform.children.ToList())
                child.gameObject.Activate();
        }

        internal GameObject Clone(Dictionary<Object, Object> clones)
        {
            var copy = new GameObject { name = name, active = active };
            copy.transform.position = transform.position;
            clones[this] = copy;
            clones[transform] = copy.transform;
            foreach (var component in components.Skip(1))
                clones[component] = copy.Attach(component.GetType());
            foreach (var child in transform.children)
                child.gameObject.Clone(clones).transform.parent = copy.transform;
            return copy;
        }

        internal void Collect<T>(List<T> found)
        {
            if (!active)
                return;
            found.AddRange(components.OfType<T>());
            foreach (var child in transform.children)
                child.gameObject.Collect(found);
        }

        internal void Kill()
        {
            if (destroyed)
                return;
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            transform.children.ToList().ForEach(child => child.gameObject.Kill());
            transform.parent = null;
            objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>The active components of this object and its children, in hierarchy order.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (gameObject.activeInHierarchy)
                gameObject.Collect(found);
            return found.ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            bool received = false;
            foreach (var component in gameObject.components.ToList())
                received |= component.Send(methodName);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal virtual void Wake()
        {
        }

        /// <summary>Calls the script's method of that name, private or public, as the engine's messages do.</summary>
        internal bool Send(string message)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                    continue;
                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }
                return true;
            }
            return false;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// Unlike Unity's world position, this value is stored per object and does not follow the
        /// parent when it moves.
        /// </summary>
        public Vector3 position { get; set; }
        public Transform root => parentTransform is null ? this : parentTransform.root;
        public int childCount => children.Count;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the routine to its first yield at once, then on the frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive object and logs an error; this
            // stub runs it to its first yield anyway, and the next frame's Tick ends it.
            var coroutine = new Coroutine { owner = this, routine = routine };
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>
        /// Unity logs an error when the named method cannot be found; here Send then calls nothing
        /// and nothing is logged.
        /// </summary>
        public void Invoke(string methodName, float time) => invokes.Add((this, methodName, Time.time + time));

        internal override void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        /// <summary>One frame: Start, Update, coroutines, invokes, LateUpdate, then the frame's destroys and scene load.</summary>
        internal static void RunFrame()
        {
            // Unity's frame also sends FixedUpdate, which this stub never calls.
            var live = FindObjectsOfType<MonoBehaviour>().Where(b => b.awoken).ToList();
            foreach (var behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            live.ForEach(b => { if (b && b.gameObject.activeInHierarchy) b.Send("Update"); });
            coroutines.ToList().ForEach(c => c.Tick());
            coroutines.RemoveAll(c => c.done);
            foreach (var due in invokes.Where(i => Time.time >= i.at).ToList())
            {
                invokes.Remove(due);
                if (due.owner)
                    due.owner.Send(due.method);
            }
            live.ForEach(b => { if (b && b.gameObject.activeInHierarchy) b.Send("LateUpdate"); });
            DestroyPending();
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal bool done;

        internal void Tick()
        {
            if (!owner || !owner.gameObject.activeInHierarchy)
                done = true;
            else if (wait is WaitForSeconds ? Time.time >= resumeAt : wait is Coroutine inner ? inner.done : !(wait is AsyncOperation op) || op.isDone)
                Step();
        }

        internal void Step()
        {
            try
            {
                done = !routine.MoveNext();
                wait = done ? null : routine.Current;
                if (wait is WaitForSeconds seconds)
                    resumeAt = Time.time + seconds.seconds;
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogError(e);
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation
    {
        public virtual bool isDone => true;
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
