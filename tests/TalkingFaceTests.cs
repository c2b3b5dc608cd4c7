// The talking face: the swapped mouth talks back what the microphone hears; the voice sprite sample.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TalkingFaceTests : SwapFlow
{
    /// <summary>A 2 s tone in a 16-bit WAV, in equal parts at these amplitudes.</summary>
    string Wav(params float[] levels)
    {
        var path = Path.Combine(data, "voice.wav");
        int rate = 8000, n = 2 * rate;
        using var w = new BinaryWriter(File.Create(path));
        // RIFF size is 36 header bytes after this field plus 2 bytes per sample; the fmt chunk is
        // 16 bytes: PCM (1), one channel, then the rate.
        w.Write("RIFF"u8); w.Write(36 + 2 * n); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        // Byte rate is 2 × rate and block align is 2 because each mono 16-bit sample takes two
        // bytes.
        w.Write(rate); w.Write(2 * rate); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(2 * n);
        // Each level covers an equal share of the 16000 samples: with three levels, sample 8000
        // gives index 8000 × 3 / 16000 = 1. A step of 0.35 rad per sample at 8000 Hz is a tone of
        // about 446 Hz.
        for (int i = 0; i < n; i++) w.Write((short)(levels[i * levels.Length / n] * 32767 * Math.Sin(i * 0.35)));
        return path;
    }

    [Fact]
    public void TalkingFaceRepeatsTheVoiceWithBubbles()
    {
        Edit(Faces);
        Run(Press);
        var face = Find<VoiceMouthCropFaceSync>();
        var spot = Obj("statusSpot").GetComponent<Image>();
        // Before any voice, the status spot shows and the mouth image is hidden.
        Assert.True(spot.enabled && !face.mainImg.enabled);
        // Pixel (5, 5) holds the second skin colour, so the sprite is the swapped face.
        Assert.Equal(Skin2, (Color32)face.mainImg.sprite.texture.GetPixel(5, 5));

        Run("voice " + Wav(0.2f));
        var bubbles = new HashSet<BubbleWrapper>();
        var mouth = new HashSet<Vector3>();
        // 90 frames of 1/30 s cover 3 s, which outlasts the 2 s tone so the talking can end and
        // its bubbles go away.
        for (int i = 0; i < 90; i++)
        {
            // Through frame 57 (about 1.9 s), the mouth must show and the spot stay hidden. Later
            // frames are left free for the end of the talking.
            Assert.True(i > 57 || face.mainImg.enabled && !spot.enabled);
            // The set gathers every bubble active on any frame, so one bubble alive across many
            // frames counts once.
            bubbles.UnionWith(Engine.Objects().Select(g => g.GetComponent<BubbleWrapper>()).Where(b => b != null && b.isActiveAndEnabled));
            mouth.Add(face.mainImg.transform.position);
            Engine.Frame(1 / 30f);
        }
        Assert.InRange(bubbles.Count, 19, 21);
        // Unity's null comparison is true for destroyed objects, so every bubble seen must be gone
        // by the end.
        Assert.All(bubbles, b => Assert.True(b == null));
        Assert.True(mouth.Count > 30 && mouth.All(p => (p - new Vector3(-1.66f, -0.29f, 0)).magnitude < 0.02f)); // the mouth, where newImage shows it, circling
        // One utterance gives exactly one start and one end in the log.
        Assert.Equal((1, 1), (Count("VoiceRepeater: talking start"), Count("VoiceRepeater: talking end")));
        Assert.True(spot.enabled && !face.mainImg.enabled);

        Run("click SwapFaces.ShowOriginalPhoto", "wait 0.5");
        // Showing the original photo puts the first skin colour back on the sprite.
        Assert.Equal(Skin, (Color32)face.mainImg.sprite.texture.GetPixel(5, 5));
        PhotoSelector.Instance.ClearRepeater();
        Run("voice " + Wav(0.2f), "wait 0.5");
        // After ClearRepeater, a new voice adds no second talking start.
        Assert.Equal(1, Count("VoiceRepeater: talking start"));
    }

    [Fact]
    public void WithoutMicrophonePermissionNothingListens()
    {
        Application.microphoneAllowed = false;
        Edit(Faces);
        Run(Press);
        // The face component is still active with the microphone denied. It just never starts
        // talking.
        Assert.True(Find<VoiceMouthCropFaceSync>().isActiveAndEnabled);
        Run("voice " + Wav(0.2f), "wait 0.5");
        Assert.Equal(0, Count("VoiceRepeater: talking start"));
        // Pressing again with no listener running must not log an exception.
        Run(Press);
        Assert.DoesNotContain(Debug.lines, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void VoiceSpriteSampleShowsTheLevel()
    {
        Application.microphoneAllowed = false;
        Run("scene ExampleVoiceRepeaterSprite", "wait 1");
        var sample = Find<ExampleVoiceRepeaterSprite>();
        var hear = Obj("Hear").GetComponent<Renderer>().material;
        // Before the microphone is allowed, the Hear material is not red.
        Assert.NotEqual(Color.red, hear.color);
        Application.microphoneAllowed = true;
        Run("wait 0.1");
        // Allowing the microphone turns it red within 0.1 s, the idle-listening colour.
        Assert.Equal(Color.red, hear.color);

        Run("voice " + Wav(0.2f, 0.1f, 0.04f), "wait 0.3");
        // After 0.3 s of sound the colour is green.
        Assert.Equal(Color.green, hear.color);
        var shown = new List<Sprite>();
        // Three samples 0.66 s apart fall one in each third of the tone (about 0.67 s each), at
        // levels 0.2, 0.1 and 0.04.
        for (int i = 0; i < 3; i++) { shown.Add(sample.sRender.sprite); Run("wait 0.66"); }
        // Louder levels pick later sprites: the three readings are the last three sprites, highest
        // first.
        Assert.Equal(sample.sprites.Reverse().Take(3), shown);
        // Once the tone ends, the sprite falls back to the first one and the colour returns to
        // red.
        Assert.Same(sample.sprites[0], sample.sRender.sprite);
        Assert.Equal(Color.red, hear.color);
    }
}
