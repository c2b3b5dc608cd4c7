// Stand-in for Android Native's sharing, mail and gallery saving: each writes PNG + text to a folder in the data folder.
using System.IO;
using UnityEngine;

static class AN_Files
{
    /// <summary>Writes N-label.png (unless tex is null) and N-label.txt (the lines) into dataFolder/folder.</summary>
    internal static void Write(string folder, string label, Texture2D tex, params string[] lines)
    {
        var dir = Path.Combine(Application.dataFolder, folder);
        Directory.CreateDirectory(dir);
        foreach (var c in Path.GetInvalidFileNameChars()) label = label.Replace(c, '_');
        var name = Path.Combine(dir, (Directory.GetFiles(dir, "*.txt").Length + 1) + "-" + label);
        if (tex != null) File.WriteAllBytes(name + ".png", tex.EncodeToPNG());
        File.WriteAllLines(name + ".txt", lines);
        Debug.Log("Wrote " + name + (tex != null ? ".png" : ".txt"));
    }
}

public static class AndroidSocialGate
{
    /// <summary>
    /// No Android share sheet opens in this stub; the caption, message and picture are written as
    /// files into the outbox folder instead.
    /// </summary>
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
        => AN_Files.Write("outbox", string.IsNullOrEmpty(packageNamePattern) ? "share" : packageNamePattern, texture,
            "target: " + packageNamePattern, "caption: " + caption, "message: " + message);

    /// <summary>
    /// No mail app opens here; unlike the plug-in's mail intent, the message and picture are only
    /// written to the outbox folder.
    /// </summary>
    public static void SendMail(string caption, string message, string subject, string recipients, Texture2D texture)
        => AN_Files.Write("outbox", "mail", texture,
            "target: mail", "recipients: " + recipients, "caption: " + caption, "subject: " + subject, "message: " + message);
}

public static class UM_ShareUtility
{
    static void Share(string target, string caption, string message, Texture2D tex)
        => AN_Files.Write("outbox", target, tex, "target: " + target, "caption: " + caption, "message: " + message);
    public static void FacebookShare(string text, Texture2D tex) => Share("facebook", "", text, tex);
    public static void TwitterShare(string text, Texture2D tex) => Share("twitter", "", text, tex);
    public static void InstagramShare(string text, Texture2D tex) => Share("instagram", "", text, tex);
    public static void ShareMedia(string caption, string message, Texture2D tex) => Share("share", caption, message, tex);
}

public class AndroidCamera : SA.Common.Pattern.Singleton<AndroidCamera>
{
    /// <summary>
    /// Saves to a gallery folder in the data folder, not to the device's photo gallery as the
    /// plug-in does.
    /// </summary>
    public void SaveImageToGallery(Texture2D tex, string name) => AN_Files.Write("gallery", name ?? "image", tex, "target: gallery", "name: " + name);
}

public class UM_Camera : SA.Common.Pattern.Singleton<UM_Camera>
{
    public void SaveImageToGalalry(Texture2D tex) => AN_Files.Write("gallery", "image", tex, "target: gallery");
}

namespace SA.Common.Pattern
{
    /// <summary>Made on first use, on a new GameObject kept across scene loads.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }
}
