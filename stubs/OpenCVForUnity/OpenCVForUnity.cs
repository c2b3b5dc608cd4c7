// Stand-in for the OpenCVForUnity plug-in's core: byte Mats (top row first), texture conversion, gray/equalize,
// and a CascadeClassifier that finds nothing (no cascade model can be had here).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace OpenCVForUnity
{
    public static class CvType
    {
        public const int CV_8UC1 = 0, CV_8UC4 = 24;
    }

    public class Mat
    {
        internal byte[] data = new byte[0];
        int _rows, _cols, _type;

        public Mat() { }
        public Mat(int rows, int cols, int type) { create(rows, cols, type); }
        public void Dispose() { data = new byte[0]; }

        internal void create(int rows, int cols, int type)
        {
            if (rows == _rows && cols == _cols && type == _type && data.Length > 0) return;
            _rows = rows; _cols = cols; _type = type;
            data = new byte[rows * cols * channels()];
        }
        public int rows() => _rows;
        public int cols() => _cols;
        internal int type() => _type;
        internal int channels() => (_type >> 3) + 1;

        // Sets one pixel from a Scalar, ignoring points outside.
        internal void Set(int x, int y, Scalar c)
        {
            if (x < 0 || y < 0 || x >= _cols || y >= _rows) return;
            int ch = channels(), o = (y * _cols + x) * ch;
            for (int i = 0; i < ch && i < 4; i++) data[o + i] = (byte)Math.Clamp(c.val[i], 0, 255);
        }
    }

    public class Rect
    {
        public int x, y, width, height;
        public Rect(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Scalar
    {
        public double[] val;
        public Scalar(double v0, double v1, double v2, double v3) { val = new[] { v0, v1, v2, v3 }; }
    }

    public class Size
    {
        public double width, height;
        public Size() { }
        public Size(double width, double height) { this.width = width; this.height = height; }
    }

    public class MatOfRect : Mat
    {
        internal List<Rect> rects = new List<Rect>();
        public List<Rect> toList() => new List<Rect>(rects);
    }

    public static class Utils
    {
        public static string getFilePath(string name) => Path.Combine(Application.streamingAssetsPath, name);

        // Texture rows are bottom first, Mat rows top first.
        public static void texture2DToMat(Texture2D tex, Mat mat)
        {
            int w = tex.width, h = tex.height;
            if (mat.channels() < 3) mat.create(h, w, CvType.CV_8UC4); else mat.create(h, w, mat.type());
            var px = tex.GetPixels32();
            int ch = mat.channels();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var c = px[x + (h - 1 - y) * w];
                    int o = (y * w + x) * ch;
                    mat.data[o] = c.r; mat.data[o + 1] = c.g; mat.data[o + 2] = c.b;
                    if (ch == 4) mat.data[o + 3] = c.a;
                }
        }

        public static void matToTexture2D(Mat mat, Texture2D tex)
        {
            int w = mat.cols(), h = mat.rows(), ch = mat.channels();
            var px = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int o = (y * w + x) * ch;
                    var d = mat.data;
                    px[x + (h - 1 - y) * w] = ch == 1 ? new Color32(d[o], d[o], d[o], 255)
                        : new Color32(d[o], d[o + 1], d[o + 2], ch == 4 ? d[o + 3] : (byte)255);
                }
            tex.SetPixels32(px);
        }
    }

    public static class Imgproc
    {
        public const int COLOR_RGBA2GRAY = 11;

        // Only RGBA/RGB to gray is supported.
        public static void cvtColor(Mat src, Mat dst, int code)
        {
            // The code argument is never read, so every call yields gray, unlike OpenCV, which
            // converts as the code asks.
            int n = src.rows() * src.cols(), ch = src.channels();
            var s = src.data;
            var g = new byte[n];
            for (int i = 0; i < n; i++) g[i] = (byte)((299 * s[i * ch] + 587 * s[i * ch + 1] + 114 * s[i * ch + 2] + 500) / 1000);
            dst.create(src.rows(), src.cols(), CvType.CV_8UC1);
            dst.data = g;
        }

        // Histogram equalization of a one-channel Mat.
        public static void equalizeHist(Mat src, Mat dst)
        {
            var s = src.data;
            var hist = new int[256];
            foreach (var b in s) hist[b]++;
            int first = 0;
            while (first < 255 && hist[first] == 0) first++;
            var lut = new byte[256];
            int rest = s.Length - hist[first], sum = 0;
            for (int i = first + 1; i < 256; i++) { sum += hist[i]; lut[i] = (byte)(rest == 0 ? i : Math.Round(sum * 255.0 / rest)); }
            if (rest == 0) lut[first] = (byte)first;
            var d = new byte[s.Length];
            for (int i = 0; i < s.Length; i++) d[i] = lut[s[i]];
            dst.create(src.rows(), src.cols(), src.type());
            dst.data = d;
        }
    }

    // No cascade model can be had here, so detection always finds nothing.
    public class CascadeClassifier
    {
        public CascadeClassifier(string path) { }
        public void detectMultiScale(Mat image, MatOfRect objects, double scaleFactor, int minNeighbors, int flags, Size minSize, Size maxSize)
            => objects.rects.Clear();
    }
}
