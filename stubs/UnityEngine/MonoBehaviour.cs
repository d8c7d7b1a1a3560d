// Stand-in for Unity's MonoBehaviour and player loop: not the engine. The host (example/) calls
// Engine.Frame() for each frame; the scripts' messages, Invokes and coroutines run by name as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Invoked { owner = this, method = methodName, due = Engine.time + time });
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => i.owner == this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }

        // As in Unity, the coroutine runs at once up to its first yield.
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity's StartCoroutine returns a Coroutine handle that StopCoroutine can take; this
            // one returns nothing and has no StopCoroutine.
            Engine.Routine r = new Engine.Routine { owner = this, steps = routine };
            Engine.routines.Add(r);
            Engine.Step(r);
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Method(methodName, 0).Invoke(this, null));
        }

        public void StopAllCoroutines()
        {
            Engine.routines.RemoveAll(r => r.owner == this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // Calls the script's method of that name (of any access), when it has one; what it throws is logged.
        internal void Call(string methodName, object arg = null)
        {
            MethodInfo m = Method(methodName, arg == null ? 0 : 1) ?? Method(methodName, 0);
            try
            {
                if (m != null) m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Engine.Fail(e.InnerException);
            }
        }

        MethodInfo Method(string methodName, int parameters)
        {
            string key = GetType().FullName + "." + methodName + "/" + parameters;
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == methodName && m.GetParameters().Length == parameters) found = m;
                }
                methods[key] = found;
            }
            return found;
        }

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Always 1/30 of a second here, whereas Unity's deltaTime is the measured length of each
        /// frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 30f; } }
    }

    // The player loop, driven by the host: one call of Frame() is one frame.
    public static class Engine
    {
        internal class Invoked { public MonoBehaviour owner; public string method; public double due; }
        internal class Routine { public MonoBehaviour owner; public IEnumerator steps; public int frame; public double wake; }

        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly List<string> asked = new List<string>();     // what the services were asked
        public static readonly List<string> logged = new List<string>();    // Debug.Log and print
        public static Action<string> sceneBuilder;                           // builds a scene by its name
        internal static readonly List<Invoked> invokes = new List<Invoked>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<KeyValuePair<GameObject, double>> doomed = new List<KeyValuePair<GameObject, double>>();
        internal static double time;
        internal static int frame;
        internal static KeyCode? key, nextKey;
        internal static string sceneName = "", nextScene;
        static readonly List<KeyValuePair<BoxCollider, BoxCollider>> touching = new List<KeyValuePair<BoxCollider, BoxCollider>>();

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) go.Remove();
            asked.Clear();
            logged.Clear();
            invokes.Clear();
            routines.Clear();
            doomed.Clear();
            touching.Clear();
            time = 0;
            frame = 0;
            key = nextKey = null;
            sceneName = "";
            nextScene = null;
            PlayerPrefs.prefs.Clear();
            Social.Reset();
            Application.Reset();
            // A fixed seed makes every run draw the same numbers, unlike Unity's Random, which is
            // seeded differently at each launch.
            Random.rng = new System.Random(1);
        }

        // Takes an object out of the scene: a prefab, which only Instantiate copies bring in.
        public static void Prefab(GameObject go)
        {
            go.Remove(false);
        }

        // The key is down for the next frame.
        public static void Press(KeyCode k)
        {
            nextKey = k;
        }

        public static bool Pending
        {
            get
            {
                return invokes.Count > 0 || routines.Count > 0 || doomed.Count > 0 || nextScene != null || nextKey != null
                    || Behaviours().Exists(b => !b.started);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb) list.Add(mb);
                }
            }
            return list;
        }

        static bool Alive(MonoBehaviour mb)
        {
            return !mb.gameObject.destroyed && mb.gameObject.activeInHierarchy && mb.gameObject.components.Contains(mb);
        }

        public static void Frame()
        {
            if (nextScene != null) Load();
            frame++;
            time += Time.deltaTime;
            key = nextKey;
            nextKey = null;

            List<MonoBehaviour> fresh = Behaviours().FindAll(b => !b.started);
            foreach (MonoBehaviour b in fresh)
            {
                // Unity calls Awake as soon as an active object is instantiated or its scene
                // loads; this stub waits for the next Frame, just before Start.
                if (!b.awoken && Alive(b)) { b.awoken = true; b.Call("Awake"); }
            }
            foreach (MonoBehaviour b in fresh)
            {
                if (!b.started && Alive(b)) { b.started = true; b.Call("Start"); }
            }

            Triggers();

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Alive(b)) b.Call("Update");
            }
            key = null;

            while (true)
            {
                Invoked next = null;
                foreach (Invoked i in invokes)
                {
                    if (i.due <= time + 1e-6 && (next == null || i.due < next.due)) next = i;
                }
                if (next == null) break;
                invokes.Remove(next);
                if (Alive(next.owner)) next.owner.Call(next.method);
            }

            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r)) continue;
                if (!Alive(r.owner)) routines.Remove(r);
                else if (frame >= r.frame && time + 1e-6 >= r.wake) Step(r);
            }

            foreach (KeyValuePair<GameObject, double> d in doomed.ToArray())
            {
                if (d.Value <= time + 1e-6) { doomed.Remove(d); d.Key.Remove(); }
            }
        }

        // As the engine does, an exception thrown by a script is logged and the frame goes on.
        public static void Fail(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace.Split('\n')[0].Trim());
        }

        // A coroutine that throws is dropped.
        internal static void Step(Routine r)
        {
            bool more = false;
            try
            {
                more = r.steps.MoveNext();
            }
            catch (Exception e)
            {
                Fail(e);
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.frame = frame + 1;
            r.wake = r.steps.Current is WaitForSeconds w ? time + w.seconds : 0;
        }

        // Objects whose boxes (position + center, size) start or stop overlapping get OnTriggerEnter / Exit.
        static void Triggers()
        {
            List<BoxCollider> boxes = new List<BoxCollider>();
            foreach (GameObject go in objects)
            {
                BoxCollider box = go.GetComponent<BoxCollider>();
                if (box != null && go.activeInHierarchy) boxes.Add(box);
            }
            List<KeyValuePair<BoxCollider, BoxCollider>> now = new List<KeyValuePair<BoxCollider, BoxCollider>>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    // Unity raises OnTriggerEnter/Exit only when one collider is a trigger and one
                    // of the pair has a Rigidbody; this stub pairs every two active box colliders.
                    if (Overlap(boxes[i], boxes[j])) now.Add(new KeyValuePair<BoxCollider, BoxCollider>(boxes[i], boxes[j]));
                }
            }
            foreach (KeyValuePair<BoxCollider, BoxCollider> p in touching)
            {
                if (!now.Contains(p) && boxes.Contains(p.Key) && boxes.Contains(p.Value))
                {
                    p.Key.gameObject.SendMessage("OnTriggerExit", p.Value);
                    p.Value.gameObject.SendMessage("OnTriggerExit", p.Key);
                }
            }
            foreach (KeyValuePair<BoxCollider, BoxCollider> p in now)
            {
                if (!touching.Contains(p))
                {
                    p.Key.gameObject.SendMessage("OnTriggerEnter", p.Value);
                    p.Value.gameObject.SendMessage("OnTriggerEnter", p.Key);
                }
            }
            touching.Clear();
            touching.AddRange(now);
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            // Unity scales and rotates a BoxCollider with its transform; here boxes are
            // axis-aligned and unscaled, placed only by position plus center.
            Vector3 d = (a.transform.position + a.center) - (b.transform.position + b.center);
            Vector3 s = (a.size + b.size) * 0.5f;
            return Mathf.Abs(d.x) < s.x && Mathf.Abs(d.y) < s.y && Mathf.Abs(d.z) < s.z;
        }

        // What DontDestroyOnLoad did not keep goes; the host builds the scene of that name.
        static void Load()
        {
            string name = nextScene;
            nextScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                Transform root = go.transform;
                while (root.parent != null) root = root.parent;
                if (!root.gameObject.kept) go.Remove();
            }
            sceneName = name;
            sceneBuilder(name);
        }
    }
}
