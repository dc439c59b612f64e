// Plain stand-in for Unity's UnityEngine devices (Input, Screen, audio, particles, cameras), written
// from what the game's scripts call: they keep their state, and nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { LeftArrow, RightArrow }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// Keys held and touches on the screen, set by the host.
    /// </summary>
    public static class Input
    {
        public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static List<Touch> touches   = new List<Touch>();

        public static int touchCount            { get { return touches.Count; } }
        public static Touch GetTouch(int i)     { return touches[i]; }
        public static bool GetKey(KeyCode key)  { return keys.Contains(key); }
    }

    public static class Screen
    {
        public static int width     = 1280;
        public static int height    = 720;
    }

    public class AudioClip : Object { }

    /// <summary>
    /// Keeps whether it plays and each one-shot with its volume.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch  = 1f;
        public bool isPlaying;
        public List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

        public void Play() { isPlaying = true; }

        public void PlayOneShot(AudioClip c, float volumeScale) { oneShots.Add(new KeyValuePair<AudioClip, float>(c, volumeScale)); }
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        /// <summary>
        /// A handle on its system: setting enabled on a copy changes the system.
        /// </summary>
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.emitting; }
                set { system.emitting = value; }
            }
        }
    }

    public class RenderTexture : Object { }

    /// <summary>
    /// Keeps its target texture and command buffers.
    /// </summary>
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        List<KeyValuePair<Rendering.CameraEvent, Rendering.CommandBuffer>> buffers = new List<KeyValuePair<Rendering.CameraEvent, Rendering.CommandBuffer>>();

        public void AddCommandBuffer(Rendering.CameraEvent evt, Rendering.CommandBuffer buffer)
        {
            buffers.Add(new KeyValuePair<Rendering.CameraEvent, Rendering.CommandBuffer>(evt, buffer));
        }

        public Rendering.CommandBuffer[] GetCommandBuffers(Rendering.CameraEvent evt)
        {
            return buffers.FindAll(b => b.Key == evt).ConvertAll(b => b.Value).ToArray();
        }
    }
}
