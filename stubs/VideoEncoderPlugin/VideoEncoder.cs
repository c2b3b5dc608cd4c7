// Stand-in for the Java side of the video encoder plug-in and Unity's current activity, reached through AndroidJavaClass.
using System.IO;
using UnityEngine;

namespace com.unity3d.player
{
    /// <summary>A plain activity object.</summary>
    public class Activity { }

    /// <summary>
    /// Lets calls made through AndroidJavaClass run on the host. Frames are only counted, and
    /// StopEncoder writes a one-line frame count, not a video, at the path StartEncoder built.
    /// </summary>
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public class UnityPlayer
    {
        public static Activity currentActivity = new Activity();
    }
}

namespace com.crispy.videoencoder
{
    /// <summary>Counts frames; StopEncoder writes a small text file where StartEncoder named it and returns its path.</summary>
    [JavaClass("com.crispy.videoencoder.VideoEncoder")]
    public static class VideoEncoder
    {
        static string file;
        public static int Frames;
        public static string LastGalleryUpdate;

        public static string GetLocation(object activity) => "Movies";
        public static bool isFrameHandled() => true;
        public static string GetChipset() => "stand-in";

        public static void StartEncoder(object activity, string fname, bool cache, int fps, int w, int h, int idx, int bitrate)
        {
            file = Path.Combine(GetExternalStorage(), fname);
            Frames = 0;
            Debug.Log("VideoEncoder: start " + file + " " + w + "x" + h + " at " + fps + " fps");
        }

        public static void AddFrame(string fname) => Frames++;
        public static void AddFrameJPG(byte[] data, int size) => Frames++;
        public static void FlushMem() { }

        public static string StopEncoder()
        {
            if (file != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "frames: " + Frames + "\n");
            }
            Debug.Log("VideoEncoder: stop " + file + ", " + Frames + " frames");
            return file;
        }

        public static void UpdateGallery(object activity, string path)
        {
            LastGalleryUpdate = path;
            Debug.Log("Gallery updated: " + path);
        }

        public static string GetExternalStorage()
        {
            var d = Path.Combine(Application.dataFolder, "external");
            Directory.CreateDirectory(d);
            return d;
        }
    }
}
