// Stand-in for the Unity engine: not Unity's code, written from what src/ calls. This file holds objects,
// components, their messages and coroutines, and EngineLoop, through which the host runs frames and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.XR;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        /// <summary>Only assets (a texture) are destroyed by the code: they are marked so.</summary>
        public static void Destroy(Object obj) => obj.destroyed = true;

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) =>
            EngineLoop.objects.Where(o => o.activeSelf).SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            EngineLoop.objects.Add(this);
        }

        /// <summary>
        /// As a scene load does, null public UnityEvent fields are filled. A Transform added here
        /// (a RectTransform) takes the place of the one the object had.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            foreach (var field in typeof(T).GetFields())
                if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        /// <summary>
        /// Deactivating stops the coroutines of the object's behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            foreach (var behaviour in components.OfType<Behaviour>().ToList())
                if (behaviour.awake && behaviour.enabled)
                    EngineLoop.Send(behaviour, value ? "OnEnable" : "OnDisable");
            if (!value)
                EngineLoop.coroutines.ForEach(c => c.done |= c.owner.gameObject == this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool awake, started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (awake && gameObject.activeSelf)
                    EngineLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine to its first yield at once; the frames resume it after that.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutine.Resume();
            if (!coroutine.done)
                EngineLoop.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float until;

        public WaitForSeconds(float seconds) => until = Time.time + seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => predicate();
    }

    /// <summary>
    /// A running routine: nested IEnumerators stack up and run until they end; any other yield
    /// suspends it until a frame finds the wait over.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        object wait;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        internal bool Ready => wait switch
        {
            WaitForSeconds seconds => Time.time >= seconds.until,
            CustomYieldInstruction instruction => !instruction.keepWaiting,
            _ => true,
        };

        internal void Resume()
        {
            while (routines.Count > 0)
            {
                var routine = routines.Peek();
                try
                {
                    if (!routine.MoveNext())
                    {
                        routines.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                wait = routine.Current;
                if (!(wait is IEnumerator nested) || wait is CustomYieldInstruction)
                    return;
                routines.Push(nested);
            }
            done = true;
        }
    }

    /// <summary>
    /// The host's side of the stand-in: it holds the scene's objects, runs frames, loads the host's
    /// scenes by build index and clears everything between tests.
    /// </summary>
    public static class EngineLoop
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>The host's scene builders, by build index.</summary>
        public static Action[] scenes = new Action[0];
        public static int loadedScene = -1;
        internal static int? pendingScene;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        static List<Component> Live() => objects.Where(o => o.activeSelf).SelectMany(o => o.components).ToList();

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            XRSettings.Apply();
            foreach (var component in Live().Where(c => !c.awake))
            {
                component.awake = true;
                Send(component, "Awake");
                if (component is Behaviour behaviour && behaviour.enabled)
                    Send(component, "OnEnable");
            }
            foreach (var behaviour in Live().OfType<Behaviour>())
                if (behaviour.enabled && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            foreach (var behaviour in Live().OfType<Behaviour>())
                if (behaviour.enabled && behaviour.started && behaviour.gameObject.activeSelf)
                    Send(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.done && coroutine.Ready)
                    coroutine.Resume();
            coroutines.RemoveAll(c => c.done);
            foreach (var camera in Live().OfType<Camera>().Where(c => c.enabled))
                camera.gameObject.components.ForEach(c => Send(c, "OnPostRender"));
            if (pendingScene is int index)
                Load(index);
        }

        /// <summary>
        /// Destroys every object and builds the scene; its components wake in the next frame.
        /// </summary>
        public static void Load(int index)
        {
            foreach (var component in objects.SelectMany(o => o.components).Where(c => c.awake).ToList())
                Send(component, "OnDestroy");
            objects.ForEach(o => o.destroyed = true);
            objects.SelectMany(o => o.components).ToList().ForEach(c => c.destroyed = true);
            objects.Clear();
            coroutines.Clear();
            pendingScene = null;
            loadedScene = index;
            scenes[index]();
        }

        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            pendingScene = null;
            loadedScene = -1;
            Time.time = Time.deltaTime = 0;
            Input.deviceOrientation = DeviceOrientation.Portrait;
            Input.touches = new Touch[0];
            Input.buttons.Clear();
            Input.gyro = new Gyroscope();
            OVRInput.down.Clear();
            PlayerPrefs.DeleteAll();
            XRSettings.Reset();
        }

        /// <summary>
        /// Calls a message by name, private ones too; an exception is logged and the frame goes on.
        /// A message that returns an IEnumerator runs as a coroutine.
        /// </summary>
        internal static void Send(Component component, string message)
        {
            MethodInfo method = null;
            for (var type = component.GetType(); method == null && type != null; type = type.BaseType)
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method == null)
                return;
            try
            {
                if (method.Invoke(component, null) is IEnumerator routine)
                    ((MonoBehaviour)component).StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
