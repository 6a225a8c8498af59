// Stand-in for the Unity engine (UnityEngine): the engine's own part, which the start drives. It keeps
// the live objects, calls their messages in the engine's order each frame (Start, FixedUpdate with
// the physics step, Update, Invoke, coroutines, LateUpdate, end of frame), destroys objects at the
// end of the frame and loads scenes from the start's table.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Keeps every live game object, component and scriptable object in lists, along with queues
    /// for pending Start calls, destroys, timed destroys, posted actions and components whose Awake
    /// waits on EndBuild. GameObject and component code report new components, enable flags and
    /// activation changes through the internal methods, and RunFrame drains the queues at fixed
    /// points in each frame. Awaken, Enable and Disable guard on per-object flags, so each message
    /// goes out once per change of state, and the first enable queues Start, which FlushStarts
    /// sends at several points in a frame. Destroys go through DestroyNow, which disables the
    /// active subtree, sends OnDestroy to awoken scripts and unregisters children before their
    /// parent. Clear backs both Shutdown and Reset.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        private static readonly List<Component> s_components = new List<Component>();
        private static readonly List<ScriptableObject> s_scriptableObjects = new List<ScriptableObject>();
        private static readonly List<Behaviour> s_pendingStart = new List<Behaviour>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_delayedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<Component> s_deferredAwake = new List<Component>();
        private static readonly Dictionary<(Type, string), bool> s_hasMessage = new Dictionary<(Type, string), bool>();
        private static readonly List<KeyValuePair<int, Action>> s_posted = new List<KeyValuePair<int, Action>>();
        private static int s_deferDepth;

        /// <summary>Runs an action in the next frame, after Update: the stand-ins of online services answer this way.</summary>
        public static void Post(Action action)
        {
            s_posted.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        private static void RunPosted()
        {
            List<KeyValuePair<int, Action>> posted = s_posted.Where(p => p.Key < Time.frameCount).ToList();
            s_posted.RemoveAll(p => p.Key < Time.frameCount);
            foreach (KeyValuePair<int, Action> entry in posted)
            {
                try
                {
                    entry.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Set by Application.Quit; the start ends its loop when it is set.</summary>
        public static bool QuitRequested { get; private set; }

        internal static void RequestQuit()
        {
            QuitRequested = true;
        }

        internal static void RegisterGameObject(GameObject gameObject)
        {
            s_gameObjects.Add(gameObject);
        }

        internal static void RegisterScriptableObject(ScriptableObject scriptableObject)
        {
            s_scriptableObjects.Add(scriptableObject);
        }

        internal static List<GameObject> LiveGameObjects()
        {
            return s_gameObjects.Where(g => !g.m_destroyed).ToList();
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
            {
                return LiveGameObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>().ToList();
            }
            List<Object> found = s_components
                .Where(c => !c.m_destroyed && type.IsInstanceOfType(c) && (includeInactive || c.m_gameObject.activeInHierarchy))
                .Cast<Object>().ToList();
            found.AddRange(s_scriptableObjects.Where(s => !s.m_destroyed && type.IsInstanceOfType(s)));
            return found;
        }

        /// <summary>While building, added components are not woken; EndBuild wakes them, as a scene load does.</summary>
        public static void BeginBuild()
        {
            s_deferDepth++;
        }

        public static void EndBuild()
        {
            s_deferDepth--;
            if (s_deferDepth > 0)
            {
                return;
            }
            List<Component> deferred = s_deferredAwake.ToList();
            s_deferredAwake.Clear();
            foreach (Component component in deferred)
            {
                if (!component.m_destroyed && component.m_gameObject.activeInHierarchy)
                {
                    Awaken(component);
                }
            }
        }

        internal static void ComponentAdded(Component component)
        {
            s_components.Add(component);
            if (s_deferDepth > 0)
            {
                s_deferredAwake.Add(component);
            }
            else if (component.m_gameObject.activeInHierarchy)
            {
                Awaken(component);
            }
        }

        private static void Awaken(Component component)
        {
            if (component.m_awoken || component.m_destroyed)
            {
                return;
            }
            component.m_awoken = true;
            component.OnEngineAwake();
            if (component is MonoBehaviour)
            {
                Messages.Send(component, "Awake");
            }
            if (component.m_destroyed || !component.m_gameObject.activeInHierarchy)
            {
                return;
            }
            Behaviour behaviour = component as Behaviour;
            if (behaviour == null)
            {
                component.OnEngineEnable();
            }
            else if (behaviour.enabled)
            {
                Enable(behaviour);
            }
        }

        private static void Enable(Behaviour behaviour)
        {
            if (behaviour.m_enableCalled)
            {
                return;
            }
            behaviour.m_enableCalled = true;
            behaviour.OnEngineEnable();
            if (behaviour is MonoBehaviour)
            {
                Messages.Send(behaviour, "OnEnable");
            }
            if (!behaviour.m_started && !behaviour.m_startQueued)
            {
                behaviour.m_startQueued = true;
                s_pendingStart.Add(behaviour);
            }
        }

        private static void Disable(Behaviour behaviour)
        {
            if (!behaviour.m_enableCalled)
            {
                return;
            }
            behaviour.m_enableCalled = false;
            behaviour.OnEngineDisable();
            if (behaviour is MonoBehaviour)
            {
                Messages.Send(behaviour, "OnDisable");
            }
        }

        internal static void BehaviourEnabledChanged(Behaviour behaviour)
        {
            if (!behaviour.m_awoken || behaviour.m_destroyed)
            {
                return;
            }
            if (behaviour.enabled && behaviour.m_gameObject.activeInHierarchy)
            {
                Enable(behaviour);
            }
            else if (!behaviour.enabled)
            {
                Disable(behaviour);
            }
        }

        internal static void HierarchyActivationChanged(GameObject gameObject, bool wasActive)
        {
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive == nowActive)
            {
                return;
            }
            if (nowActive)
            {
                foreach (GameObject go in gameObject.SelfAndDescendants(false).ToList())
                {
                    foreach (Component component in go.m_components.ToList())
                    {
                        if (component.m_destroyed || !go.activeInHierarchy)
                        {
                            continue;
                        }
                        if (!component.m_awoken)
                        {
                            if (s_deferDepth == 0)
                            {
                                Awaken(component);
                            }
                        }
                        else if (component is Behaviour)
                        {
                            if (((Behaviour)component).enabled)
                            {
                                Enable((Behaviour)component);
                            }
                        }
                        else
                        {
                            component.OnEngineEnable();
                        }
                    }
                }
                return;
            }
            foreach (GameObject go in WasActiveSubtree(gameObject))
            {
                foreach (Component component in go.m_components.ToList())
                {
                    if (component.m_destroyed || !component.m_awoken)
                    {
                        continue;
                    }
                    if (component is Behaviour)
                    {
                        Disable((Behaviour)component);
                    }
                    else
                    {
                        component.OnEngineDisable();
                    }
                }
                Coroutines.StopAll(go);
            }
        }

        private static List<GameObject> WasActiveSubtree(GameObject gameObject)
        {
            List<GameObject> result = new List<GameObject>();
            Stack<GameObject> open = new Stack<GameObject>();
            open.Push(gameObject);
            while (open.Count > 0)
            {
                GameObject go = open.Pop();
                result.Add(go);
                for (int i = go.m_transform.m_children.Count - 1; i >= 0; i--)
                {
                    GameObject child = go.m_transform.m_children[i].gameObject;
                    if (child.activeSelf)
                    {
                        open.Push(child);
                    }
                }
            }
            return result;
        }

        internal static RectTransform MakeRectTransform(GameObject gameObject)
        {
            RectTransform existing = gameObject.m_transform as RectTransform;
            if (existing != null)
            {
                return existing;
            }
            Transform old = gameObject.m_transform;
            RectTransform rect = new RectTransform();
            rect.m_gameObject = gameObject;
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            rect.m_parent = old.m_parent;
            if (old.m_parent != null)
            {
                old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rect;
            }
            foreach (Transform child in old.m_children)
            {
                child.m_parent = rect;
                rect.m_children.Add(child);
            }
            old.m_children.Clear();
            gameObject.m_components[gameObject.m_components.IndexOf(old)] = rect;
            gameObject.m_transform = rect;
            old.m_destroyed = true;
            return rect;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_destroyQueue.Any(o => ReferenceEquals(o, obj)))
            {
                s_destroyQueue.Add(obj);
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            s_delayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed)
            {
                return;
            }
            if (obj is GameObject)
            {
                GameObject gameObject = (GameObject)obj;
                if (gameObject.activeInHierarchy)
                {
                    HierarchyDeactivating(gameObject);
                }
                DestroyGameObject(gameObject);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (obj is Component)
            {
                DestroyComponent((Component)obj);
                return;
            }
            if (obj is ScriptableObject)
            {
                Messages.Send(obj, "OnDisable");
                Messages.Send(obj, "OnDestroy");
            }
            obj.m_destroyed = true;
            obj.OnEngineDestroy();
        }

        private static void HierarchyDeactivating(GameObject gameObject)
        {
            foreach (GameObject go in WasActiveSubtree(gameObject))
            {
                foreach (Component component in go.m_components.ToList())
                {
                    if (component is Behaviour && component.m_awoken && !component.m_destroyed)
                    {
                        Disable((Behaviour)component);
                    }
                    else if (component.m_awoken && !component.m_destroyed)
                    {
                        component.OnEngineDisable();
                    }
                }
            }
        }

        private static void DestroyGameObject(GameObject gameObject)
        {
            foreach (Transform child in gameObject.m_transform.m_children.ToList())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component component in gameObject.m_components.ToList())
            {
                ReleaseComponent(component);
            }
            Transform parent = gameObject.m_transform.m_parent;
            if (parent != null)
            {
                parent.m_children.RemoveAll(t => ReferenceEquals(t, gameObject.m_transform));
            }
            gameObject.m_destroyed = true;
            s_gameObjects.RemoveAll(g => ReferenceEquals(g, gameObject));
        }

        private static void DestroyComponent(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            if (behaviour != null && component.m_awoken)
            {
                Disable(behaviour);
            }
            else if (component.m_awoken && component.m_gameObject.activeInHierarchy)
            {
                component.OnEngineDisable();
            }
            ReleaseComponent(component);
            component.m_gameObject.m_components.RemoveAll(c => ReferenceEquals(c, component));
        }

        private static void ReleaseComponent(Component component)
        {
            if (component.m_destroyed)
            {
                return;
            }
            if (component is MonoBehaviour && component.m_awoken)
            {
                Messages.Send(component, "OnDestroy");
            }
            component.m_destroyed = true;
            component.OnEngineDestroy();
            s_components.RemoveAll(c => ReferenceEquals(c, component));
            if (component is MonoBehaviour)
            {
                Coroutines.StopAll((MonoBehaviour)component);
                Invokes.CancelAll((MonoBehaviour)component);
            }
        }

        private static void FlushStarts()
        {
            while (s_pendingStart.Count > 0)
            {
                List<Behaviour> pending = s_pendingStart.ToList();
                s_pendingStart.Clear();
                foreach (Behaviour behaviour in pending)
                {
                    behaviour.m_startQueued = false;
                    if (behaviour.m_started || !behaviour.isActiveAndEnabled)
                    {
                        continue;
                    }
                    behaviour.m_started = true;
                    if (behaviour is MonoBehaviour)
                    {
                        Messages.Send(behaviour, "Start");
                    }
                }
            }
        }

        private static bool HasMessage(Type type, string name)
        {
            bool has;
            if (!s_hasMessage.TryGetValue((type, name), out has))
            {
                has = Messages.Find(type, name, 0) != null;
                s_hasMessage[(type, name)] = has;
            }
            return has;
        }

        /// <summary>Calls a message on every started, active and enabled script.</summary>
        public static void CallAll(string message)
        {
            foreach (Component component in s_components.ToList())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.m_started && behaviour.isActiveAndEnabled && HasMessage(behaviour.GetType(), message))
                {
                    Messages.Send(behaviour, message);
                }
            }
        }

        /// <summary>Runs one frame of the engine's loop.</summary>
        public static void RunFrame()
        {
            Time.AdvanceFrame();
            Input.BeginFrame();
            FlushStarts();
            while (Time.NextFixedStep())
            {
                Time.s_inFixedTimeStep = true;
                CallAll("FixedUpdate");
                PhysicsWorld.Step(Time.fixedDeltaTime);
                Coroutines.Step(FramePoint.FixedUpdate);
                Time.s_inFixedTimeStep = false;
                FlushStarts();
            }
            CallAll("Update");
            RunPosted();
            Invokes.Run();
            Coroutines.Step(FramePoint.Update);
            FlushStarts();
            CallAll("LateUpdate");
            Coroutines.Step(FramePoint.EndOfFrame);
            ProcessDestroys();
            Input.EndFrame();
            SceneManager.LoadPending();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                RunFrame();
            }
        }

        private static void ProcessDestroys()
        {
            float now = Time.time;
            foreach (KeyValuePair<Object, float> entry in s_delayedDestroy.Where(e => e.Value <= now).ToList())
            {
                s_delayedDestroy.Remove(entry);
                QueueDestroy(entry.Key);
            }
            while (s_destroyQueue.Count > 0)
            {
                List<Object> queue = s_destroyQueue.ToList();
                s_destroyQueue.Clear();
                foreach (Object obj in queue)
                {
                    DestroyNow(obj);
                }
            }
        }

        /// <summary>Destroys every object that is not kept across scene loads, as a single scene load does.</summary>
        internal static void UnloadSceneObjects()
        {
            foreach (GameObject gameObject in LiveGameObjects())
            {
                if (gameObject.m_transform.m_parent == null && !gameObject.m_dontDestroyOnLoad)
                {
                    DestroyNow(gameObject);
                }
            }
        }

        /// <summary>Ends the run as the engine does on quitting: OnApplicationQuit, then every object is destroyed.</summary>
        public static void Shutdown()
        {
            foreach (Component component in s_components.ToList())
            {
                if (component is MonoBehaviour && component.m_awoken && !component.m_destroyed)
                {
                    Messages.Send(component, "OnApplicationQuit");
                }
            }
            PlayerPrefs.Save();
            Clear();
        }

        /// <summary>Destroys every object and clears the queues, leaving an empty world with no scene loaded.</summary>
        public static void Reset()
        {
            Clear();
            SceneManager.Reset();
            Time.Reset();
        }

        private static void Clear()
        {
            foreach (GameObject gameObject in LiveGameObjects())
            {
                if (gameObject.m_transform.m_parent == null)
                {
                    DestroyNow(gameObject);
                }
            }
            foreach (ScriptableObject scriptableObject in s_scriptableObjects.ToList())
            {
                DestroyNow(scriptableObject);
            }
            s_scriptableObjects.Clear();
            s_pendingStart.Clear();
            s_destroyQueue.Clear();
            s_delayedDestroy.Clear();
            s_deferredAwake.Clear();
            s_posted.Clear();
            s_deferDepth = 0;
            Input.ResetState();
            PhysicsWorld.ResetLayerCollisions();
            PlayerPrefs.Unload();
            QuitRequested = false;
        }
    }
}
