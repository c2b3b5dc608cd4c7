// Stand-in for the VoiceRepeater microphone plug-in: the host's recordings (Hear) stand for what
// the microphone picks up; a listening repeater plays one back and reports its level each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A recording passed to Hear is played through an AudioSource on each active repeater that is
/// listening. Update then advances playback by Time.deltaTime and reports the root-mean-square
/// level of the samples passed that frame, also to the mute callback when the level is below mute.
/// When the clip ends it calls endTalking and listens again, unless already listening. LoadWav
/// turns 16-bit PCM WAV bytes into such a clip.
/// </summary>
public class VoiceRepeater : MonoBehaviour
{
    static readonly List<VoiceRepeater> all = new List<VoiceRepeater>();
    public float mute = 0.01f;
    Action startListen, startTalking, endTalking;
    Action<float> talking, talkingMute;
    bool listening, playing;
    double played;
    AudioSource source;

    public void RegisterStartListen(Action a) => startListen = a;
    public void RegisterStartTalking(Action a) => startTalking = a;
    public void RegisterEndTalking(Action a) => endTalking = a;
    public void RegisterTalking(Action<float> a) => talking = a;
    public void RegisterTalkingLevelMute(Action<float> a) => talkingMute = a;

    void Awake() => all.Add(this);
    void OnDestroy() => all.Remove(this);

    /// <summary>Starts listening (ends any playback).</summary>
    public void StartTalking(int frequency, object unused = null)
    {
        StopTalking();
        listening = true;
        startListen?.Invoke();
    }

    public void StopTalking()
    {
        listening = false;
        if (playing) { playing = false; source.Stop(); }
    }

    /// <summary>The microphone hears this recording: every enabled, listening repeater repeats it.</summary>
    public static void Hear(AudioClip recording)
    {
        all.RemoveAll(r => r == null);
        foreach (var r in all.ToArray())
            if (r.isActiveAndEnabled && r.listening) r.Repeat(recording);
    }

    void Repeat(AudioClip clip)
    {
        listening = false;
        source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        playing = true;
        played = 0;
        Debug.Log("VoiceRepeater: talking start");
        startTalking?.Invoke();
    }

    void Update()
    {
        if (!playing) return;
        var clip = source.clip;
        int ch = clip.channels, from = (int)Math.Round(played * clip.frequency);
        played += Time.deltaTime;
        source.time = (float)played;
        int to = Math.Min(clip.samples, (int)Math.Round(played * clip.frequency));
        if (to > from)
        {
            double sum = 0;
            for (int i = from * ch; i < to * ch; i++) sum += clip.data[i] * clip.data[i];
            float level = (float)Math.Sqrt(sum / ((to - from) * ch));
            talking?.Invoke(level);
            if (level < mute) talkingMute?.Invoke(level);
        }
        if (!playing || to < clip.samples) return;
        playing = false;
        source.Stop();
        Debug.Log("VoiceRepeater: talking end");
        endTalking?.Invoke();
        if (!listening) StartTalking(clip.frequency);
    }

    /// <summary>Reads a 16-bit PCM WAV (any channels and rate) into a clip.</summary>
    public static AudioClip LoadWav(byte[] wav)
    {
        if (wav.Length < 12 || System.Text.Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || System.Text.Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
            throw new FormatException("not a WAV file");
        int channels = 0, rate = 0, bits = 0;
        for (int p = 12; p + 8 <= wav.Length;)
        {
            string id = System.Text.Encoding.ASCII.GetString(wav, p, 4);
            int size = BitConverter.ToInt32(wav, p + 4), body = p + 8;
            if (id == "fmt ")
            {
                channels = BitConverter.ToInt16(wav, body + 2);
                rate = BitConverter.ToInt32(wav, body + 4);
                bits = BitConverter.ToInt16(wav, body + 14);
            }
            else if (id == "data")
            {
                if (bits != 16 || channels < 1) throw new FormatException("only 16-bit PCM WAV is read");
                int n = Math.Min(size, wav.Length - body) / (2 * channels);
                var clip = AudioClip.Create("voice", n, channels, rate, false);
                for (int i = 0; i < n * channels; i++) clip.data[i] = BitConverter.ToInt16(wav, body + 2 * i) / 32768f;
                return clip;
            }
            p = body + size + (size & 1);
        }
        throw new FormatException("WAV has no data chunk");
    }
}
