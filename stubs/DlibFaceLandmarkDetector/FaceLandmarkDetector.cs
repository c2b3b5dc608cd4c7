// Stand-in for the DlibFaceLandmarkDetector plug-in: a model-free skin-region face finder and fixed-proportion 68 landmarks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace DlibFaceLandmarkDetector
{
    public class FaceLandmarkDetector
    {
        public volatile bool doneProccess;
        byte[] img; // RGBA (or RGB) bytes, top row first
        int width, height, channels;

        public FaceLandmarkDetector() { }
        public FaceLandmarkDetector(string modelPath) { } // no model is read

        // Nothing to load; just reports readiness.
        public void TestProcessing(string path) { doneProccess = true; }

        internal void SetImage(byte[] pixels, int w, int h, int ch) { img = pixels; width = w; height = h; channels = ch; }

        bool Skin(int p)
        {
            int o = p * channels, r = img[o], g = img[o + 1], b = img[o + 2];
            return r > 95 && g > 40 && b > 20 && r > g + 15 && r > b + 15;
        }

        // Bounding boxes (top row = y 0) of 4-connected skin regions at least 1/20 of the shorter side across.
        public List<UnityEngine.Rect> Detect()
        {
            var faces = new List<UnityEngine.Rect>();
            if (img == null || channels < 3) return faces;
            int w = width, n = w * height;
            float min = Math.Min(w, height) / 20f;
            var seen = new bool[n];
            var stack = new Stack<int>();
            void Visit(int q) { if (!seen[q] && Skin(q)) { seen[q] = true; stack.Push(q); } }
            for (int s = 0; s < n; s++)
            {
                if (seen[s]) continue;
                Visit(s);
                if (stack.Count == 0) continue;
                int x0 = w, y0 = height, x1 = -1, y1 = -1;
                while (stack.Count > 0)
                {
                    int p = stack.Pop(), x = p % w, y = p / w;
                    x0 = Math.Min(x0, x); x1 = Math.Max(x1, x); y0 = Math.Min(y0, y); y1 = Math.Max(y1, y);
                    if (x > 0) Visit(p - 1);
                    if (x < w - 1) Visit(p + 1);
                    if (y > 0) Visit(p - w);
                    if (y < height - 1) Visit(p + w);
                }
                if (x1 - x0 + 1 >= min && y1 - y0 + 1 >= min) faces.Add(new UnityEngine.Rect(x0, y0, x1 - x0 + 1, y1 - y0 + 1));
            }
            return faces.OrderBy(f => f.y).ThenBy(f => f.x).ToList();
        }

        // The 68 dlib-order points at fixed proportions of rect, mirror symmetric about its centre line.
        public List<Vector2> DetectLandmark(UnityEngine.Rect rect)
        {
            var p = new List<Vector2>();
            float q = (float)Math.PI / 4;
            Arc(p, rect, .5f, .35f, .45f, .63f, 17, -q / 4);  // 0-16 jaw, chin at the bottom
            Arc(p, rect, .3f, .28f, .15f, .04f, 5, q);        // 17-21 brow
            Arc(p, rect, .7f, .28f, .15f, .04f, 5, q);        // 22-26 brow
            for (int k = 0; k < 4; k++) p.Add(At(rect, .5f, .35f + .065f * k)); // 27-30 nose bridge
            Arc(p, rect, .5f, .58f, .1f, .03f, 5, -q);        // 31-35 nose bottom
            Arc(p, rect, .3f, .4f, .09f, .04f, 6, 4 * q / 3); // 36-41 eye
            Arc(p, rect, .7f, .4f, .09f, .04f, 6, 4 * q / 3); // 42-47 eye
            Arc(p, rect, .5f, .78f, .2f, .08f, 12, 2 * q / 3); // 48-59 outer lip
            Arc(p, rect, .5f, .78f, .13f, .035f, 8, q);       // 60-67 inner lip
            return p;
        }

        static Vector2 At(UnityEngine.Rect r, float u, float v) => new Vector2(r.x + r.width * u, r.y + r.height * v);

        // n points on an ellipse (centre cx,cy, radii rx,ry in rect fractions) from its left end, angle step `step` (y down).
        static void Arc(List<Vector2> p, UnityEngine.Rect r, float cx, float cy, float rx, float ry, int n, float step)
        {
            for (int k = 0; k < n; k++)
            {
                double a = Math.PI + step * k;
                p.Add(At(r, cx + rx * (float)Math.Cos(a), cy + ry * (float)Math.Sin(a)));
            }
        }
    }

    public static class Utils
    {
        public static string getFilePath(string name) => Path.Combine(Application.streamingAssetsPath, name);
    }
}
