// Stand-in for the Unity engine's scene objects and player loop: objects, components, behaviours,
// coroutines and the frames that the host runs. It keeps one scene in memory and nothing more.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies the original's GameObject into play, with its components' field values, and
        /// returns the copy or the copy's matching component.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            copy.components.Clear();
            foreach (Component component in source.components)
            {
                copy.Add(component.Copy());
            }
            copy.transform = (Transform)copy.components[0];
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // Only this one object's components are copied, and only shallowly, so children are
            // not cloned and fields that point into the original still point there. Unity instead
            // clones the whole hierarchy and redirects such references to the copy.
            return original is GameObject ? copy as T : copy.components[source.components.IndexOf((Component)(Object)original)] as T;
        }

        /// <summary>Takes a GameObject out of play at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Destroying a component does nothing here, unlike Unity, which removes that component
            // from its object.
            if (obj is GameObject gameObject)
            {
                PlayerLoop.doomed.Add(gameObject);
            }
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return PlayerLoop.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inPlay = true;

        public string tag = "Untagged";

        public bool activeSelf { get; private set; } = true;

        public Transform transform { get; internal set; }

        public GameObject gameObject => this;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A RectTransform among the types becomes the object's transform.</summary>
        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            transform = (Transform)Add(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in types.Where(t => t != typeof(RectTransform)))
            {
                Add((Component)Activator.CreateInstance(type));
            }
            PlayerLoop.scene.Add(this);
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        /// <summary>
        /// Only the flag changes here, unlike Unity, which also calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Inactive children are included here, unlike Unity's default, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return Tree().SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        internal IEnumerable<GameObject> Tree()
        {
            return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield now; the player loop steps it on.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            PlayerLoop.Step(this, routine);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.Stop(this);
        }

        internal void Call(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
        }

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.started = false;
            return copy;
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// The engine's frame, called by the host: Start once before an object's first Update, then
    /// Update and FixedUpdate on active behaviours, coroutines, and Destroy at the frame's end.
    /// </summary>
    public static class PlayerLoop
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double wakeAt;
            public bool endOfFrame;
        }

        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static double time;
        static int frame;

        /// <summary>Empties the scene.</summary>
        public static void Clear()
        {
            scene.Clear();
            doomed.Clear();
            routines.Clear();
            Input.Clear();
        }

        /// <summary>Keeps a GameObject out of play, as a prefab: it is not updated, found or hit.</summary>
        public static void MakePrefab(GameObject prefab)
        {
            prefab.inPlay = false;
            scene.Remove(prefab);
        }

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frame++;
            List<MonoBehaviour> behaviours = scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            // FixedUpdate runs once per frame, after Update, unlike Unity, which runs it on a
            // fixed timestep before Update, possibly several times or not at all in a frame.
            foreach (string message in new[] { "Start", "Update", "FixedUpdate" })
            {
                foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && b.gameObject.inPlay && b.gameObject.activeInHierarchy))
                {
                    if ((message == "Start") != behaviour.started)
                    {
                        behaviour.started = true;
                        behaviour.Call(message);
                    }
                }
            }
            Resume(r => !r.endOfFrame && r.frame < frame && time + 1e-4 >= r.wakeAt);
            Resume(r => r.endOfFrame);
            foreach (GameObject gone in doomed.Distinct().ToList())
            {
                foreach (GameObject part in gone.Tree().ToList())
                {
                    part.inPlay = false;
                    scene.Remove(part);
                }
            }
            doomed.Clear();
            Input.Clear();
        }

        internal static void Step(MonoBehaviour owner, IEnumerator body)
        {
            if (owner.gameObject.inPlay && body.MoveNext())
            {
                WaitForSeconds wait = body.Current as WaitForSeconds;
                routines.Add(new Routine { owner = owner, body = body, frame = frame, wakeAt = time + (wait?.seconds ?? 0), endOfFrame = body.Current is WaitForEndOfFrame });
            }
        }

        internal static void Stop(MonoBehaviour owner)
        {
            routines.RemoveAll(r => r.owner == owner);
        }

        static void Resume(Func<Routine, bool> due)
        {
            foreach (Routine routine in routines.Where(due).ToList())
            {
                if (routines.Remove(routine))
                {
                    Step(routine.owner, routine.body);
                }
            }
        }
    }
}
