// A stand-in for the Unity engine, not Unity's code: what only shows or sounds keeps what it was
// asked or prints one line; the console, curves and inspector attributes.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public class AnimationCurve
    {
        private float startTime;

        private float startValue;

        private float endTime;

        private float endValue;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { startTime = timeStart, startValue = valueStart, endTime = timeEnd, endValue = valueEnd };
        }

        public float Evaluate(float time) => Mathf.Lerp(startValue, endValue, (time - startTime) / (endTime - startTime));
    }

    public class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public enum ForceMode
    {
        VelocityChange,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>
        /// VelocityChange, the only mode here, adds the force to the velocity as it is.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public class Material : Object
    {
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
    }

    public class Gradient
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Debug.Log("sound: " + clip.name);
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera of the scene.
        /// </summary>
        public static Camera main => GameObject.scene.SelectMany(gameObject => gameObject.components).OfType<Camera>()
            .FirstOrDefault(camera => camera.enabled && camera.gameObject.activeInHierarchy);
    }
}
