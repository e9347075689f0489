// A stand-in for the Unity engine, not Unity's code: time, the frame loop, coroutines and input.
// Engine, Input.SetKey and the scene reset are the stand-in's own: they play the host's part.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }

        public static float time => (float)now;
    }

    /// <summary>
    /// The host's part: runs frames of game time and starts a fresh scene.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// One frame of that many seconds: Start for scripts not yet started, Update, then the
        /// coroutines that are due.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Time.frameCount++;
            Time.deltaTime = seconds;
            Time.now += seconds;
            MonoBehaviour[] scripts = GameObject.scene.SelectMany(gameObject => gameObject.components.OfType<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour script in scripts)
            {
                if (script.running && !script.started)
                {
                    script.started = true;
                    script.Send("Start");
                }
            }

            foreach (MonoBehaviour script in scripts)
            {
                if (script.running && script.started)
                {
                    script.Send("Update");
                }
            }

            foreach (MonoBehaviour script in scripts)
            {
                script.RunCoroutines();
            }
        }

        /// <summary>
        /// Forgets every object and every held key.
        /// </summary>
        public static void NewScene()
        {
            GameObject.scene.Clear();
            Input.pressedFrame.Clear();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A running coroutine: it resumes no earlier than the next frame, once its wait has passed.
    /// </summary>
    internal class Coroutine
    {
        private readonly IEnumerator routine;

        private int frame;

        private double resumeAt;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal bool due => Time.frameCount > frame && Time.now >= resumeAt;

        internal bool Step()
        {
            if (!routine.MoveNext())
            {
                return false;
            }

            frame = Time.frameCount;
            resumeAt = Time.now + ((routine.Current as WaitForSeconds)?.seconds ?? 0f);
            return true;
        }
    }

    public enum KeyCode
    {
        Space,
        Mouse0,
    }

    public static class Input
    {
        // The frame in which each held key went down.
        internal static readonly Dictionary<KeyCode, int> pressedFrame = new Dictionary<KeyCode, int>();

        public static bool GetKey(KeyCode key) => pressedFrame.ContainsKey(key);

        /// <summary>
        /// True from the key's press until the end of the next frame, so both a call right after
        /// the press and the scripts of the frame that follows see it.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => pressedFrame.TryGetValue(key, out int frame) && Time.frameCount - frame <= 1;

        /// <summary>
        /// The host's part: the player presses or lets go of a key.
        /// </summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
            {
                pressedFrame.Remove(key);
            }
            else if (!pressedFrame.ContainsKey(key))
            {
                pressedFrame[key] = Time.frameCount;
            }
        }
    }
}
