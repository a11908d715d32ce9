// Stand-in for the Unity engine: the scene objects and components that the game's scripts use, and the
// frame loop that the host runs (Start once, Update each frame, Invoke when due). Not the real engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Unity defers destruction to the end of the frame. This stub removes the object at once
        /// and never calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                FrameLoop.behaviours.Remove(component as MonoBehaviour);
                return;
            }
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.parent = null;
            foreach (Component part in gameObject.transform.GetComponentsInChildren<Component>())
            {
                FrameLoop.behaviours.Remove(part as MonoBehaviour);
                FrameLoop.objects.Remove(part.gameObject);
            }
        }

        // Copies the name and the kinds of component, not their values.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Unlike Unity, which clones the whole hierarchy, this stub copies no children and no
            // active state.
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.parent = parent;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    copy.AddComponent(component.GetType());
                }
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            FrameLoop.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                FrameLoop.behaviours.Add(behaviour);
            }
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToArray())
            {
                FrameLoop.Send(component, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            return FrameLoop.objects.Find(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Unity's parameterless GetComponentsInChildren skips inactive objects. This stub includes
        /// inactive ones.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in gameObject.components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                found.AddRange(transform.GetChild(i).GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }
    }

    public class Transform : Component
    {
        Transform parentTr;
        List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Unity's parent setter keeps the world position. This stub keeps localPosition instead,
        /// so the world position shifts with the new parent.
        /// </summary>
        public Transform parent
        {
            get { return parentTr; }
            set
            {
                parentTr?.children.Remove(this);
                parentTr = value;
                parentTr?.children.Add(this);
            }
        }

        /// <summary>
        /// Only the parents' positions are added. Unity also applies their rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            FrameLoop.invokes.Add((this, methodName, Time.time + time));
        }
    }

    // The host's frame loop. Time is simulated: each frame lasts 1/60 s, scaled by Time.timeScale.
    public static class FrameLoop
    {
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<(MonoBehaviour behaviour, string methodName, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        public static bool quit;

        // Starts a new scene: no objects, no timers, time at 0 and saved data read again.
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            quit = false;
            Time.time = 0f;
            Time.timeScale = 1f;
            PlayerPrefs.prefs = null;
        }

        public static void Frame()
        {
            List<MonoBehaviour> running = behaviours.FindAll(b => b.gameObject.activeInHierarchy);
            foreach (MonoBehaviour behaviour in running)
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in running)
            {
                if (behaviours.Contains(behaviour))
                {
                    Send(behaviour, "Update");
                }
            }
            // A timer runs in the frame that reaches its time.
            Time.time += Time.deltaTime;
            foreach (var due in invokes.FindAll(i => i.time <= Time.time))
            {
                invokes.Remove(due);
                Send(due.behaviour, due.methodName);
            }
            Input.keyDown = KeyCode.None;
        }

        public static void Focus(bool hasFocus)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                Send(behaviour, "OnApplicationFocus", hasFocus);
            }
        }

        internal static void Send(Component target, string methodName, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null && method.GetParameters().Length == args.Length)
            {
                method.Invoke(target, args);
            }
        }
    }
}
