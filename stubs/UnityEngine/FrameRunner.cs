// Stand-in for the Unity player loop: the host steps frames; Time advances by a fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class FrameRunner
    {
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Action> _posted = new List<Action>();
        private static readonly List<(Object obj, float at)> _destroys = new List<(Object, float)>();

        /// <summary>Seconds of game time one Step adds.</summary>
        public static float DeltaTime { get; set; } = 1f / 30f;

        /// <summary>Set by the tween stand-in; called after LateUpdate with the frame's delta time.</summary>
        internal static Action<float> TweenTick;

        /// <summary>Stand-ins with static state subscribe so that Reset clears it.</summary>
        internal static event Action ResetHooks;

        /// <summary>Queues an action to run at the start of the next Step.</summary>
        public static void Post(Action action) { _posted.Add(action); }

        internal static void QueueDestroy(Object obj, float at) { _destroys.Add((obj, at)); }

        public static void Step()
        {
            if (Application.HasQuit)
            {
                return; // the application has ended: no more frames
            }
            Time.Advance(DeltaTime);
            Action[] posted = _posted.ToArray();
            _posted.Clear();
            foreach (Action a in posted)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            SceneManagement.SceneManager.Tick();
            Behaviour[] pending;
            while ((pending = Live().Where(b => !b._startCalled).ToArray()).Length > 0)
            {
                foreach (Behaviour b in pending)
                {
                    if (b._startCalled || !b.isActiveAndEnabled) continue;
                    b._startCalled = true;
                    if (b.Send("Start") is System.Collections.IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
                }
            }
            Send("Update", true);
            ResumeCoroutines(false);
            Send("LateUpdate", true);
            TweenTick?.Invoke(Time.deltaTime);
            ResumeCoroutines(true);
            foreach (var d in _destroys.Where(d => d.at <= Time.time).ToArray())
            {
                _destroys.Remove(d);
                if (d.obj) d.obj.DestroyNow();
            }
            Input.EndFrame();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        public static void RunSeconds(float seconds) { Run(Mathf.CeilToInt(seconds / DeltaTime - 1e-4f)); }

        /// <summary>Steps until done() holds; false if it still does not after maxFrames.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        /// <summary>Destroys every object; clears scenes, time, coroutines, PlayerPrefs in memory, screen, input and hooked stand-ins.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject._all.ToArray()) go.DestroyNow();
            _coroutines.Clear();
            _posted.Clear();
            _destroys.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            Input.Reset();
            Random.Reset();
            Screen.SetResolution(1920, 1080, true);
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            QualitySettings.SetQualityLevel(2);
            ResetHooks?.Invoke();
        }

        /// <summary>isActiveAndEnabled behaviours, walking each object's hierarchy once.</summary>
        private static List<Behaviour> Live()
        {
            var live = new List<Behaviour>();
            foreach (GameObject g in GameObject._all)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g._components)
                {
                    if (c is Behaviour b && b.enabled && b._awoken && !b._destroyed) live.Add(b);
                }
            }
            return live;
        }

        internal static void Send(string message, bool startedOnly)
        {
            foreach (Behaviour b in Live().Where(b => (b._startCalled || !startedOnly) && Behaviour.FindMessage(b.GetType(), message) != null).ToArray())
            {
                if (b.isActiveAndEnabled) b.Send(message);
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done) continue;
                if (!c._owner || !c._owner.gameObject.activeInHierarchy) c.Stop();
                else if (c.Ready(endOfFrame)) c.Advance();
            }
        }
    }
}
