// Stand-in for the Unity engine's animation, particle and audio components: they record what
// they are told (the state played, the sounds) and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public string playing;
        public readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        public void Play(string stateName) => playing = stateName;
        public void Stop() => playing = null;
        public void StopPlayback() { }
        public void Rebind() => integers.Clear();
        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.TryGetValue(name, out var v) ? v : 0;
    }

    public class ParticleSystem : Component
    {
        public int plays;
        public bool isPlaying { get; private set; }
        public void Play() { plays++; isPlaying = true; }
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object
    {
        public float[] data = new float[0];
        public int channels = 1, frequency = 44100;
        public int samples => data.Length / channels;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
        /// <summary>
        /// The stream argument is ignored: the whole clip is always held in data.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        public bool SetData(float[] d, int offset) { System.Array.Copy(d, 0, data, offset, System.Math.Min(d.Length, data.Length - offset)); return true; }
        public bool GetData(float[] d, int offset) { System.Array.Copy(data, offset, d, 0, System.Math.Min(d.Length, data.Length - offset)); return true; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float volume = 1f, time;
        public bool isPlaying { get; private set; }
        /// <summary>Every clip this source has sounded, in order.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();
        public void PlayOneShot(AudioClip c) { played.Add(c); Debug.Log("Sound: " + (c == null ? "none" : c.name)); }
        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that does not loop, while Unity turns
        /// it false once the clip ends; a null clip is still added to played.
        /// </summary>
        public void Play() { played.Add(clip); isPlaying = true; time = 0; }
        public void Stop() { isPlaying = false; time = 0; }
    }
}
