// Stand-in for OpenCVForUnity.FaceSwap's DlibFaceSwapper: exchanges the two faces' landmark bounding boxes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OpenCVForUnity.FaceSwap
{
    public class DlibFaceSwapper
    {
        public bool useSeamlessCloneForPasteFaces; // kept; pasting is always a plain copy/blend
        public bool isShowingDebugFacePoints;      // marks each landmark green

        // Each box gets the other's pixels, resampled (nearest) to its size; alpha 1 = full exchange, else a blend.
        public void SwapFaces(Mat rgbaMat, List<Vector2> points1, List<Vector2> points2, float alpha)
        {
            int[] a = Box(rgbaMat, points1), b = Box(rgbaMat, points2);
            if (a == null || b == null) return;
            var src = (byte[])rgbaMat.data.Clone();
            Paste(rgbaMat, src, a, b, alpha);
            Paste(rgbaMat, src, b, a, alpha);
            if (!isShowingDebugFacePoints) return;
            var green = new Scalar(0, 255, 0, 255);
            foreach (var p in points1) rgbaMat.Set((int)p.x, (int)p.y, green);
            foreach (var p in points2) rgbaMat.Set((int)p.x, (int)p.y, green);
        }

        // x, y, width, height of the points' bounding box within the Mat, or null if empty.
        static int[] Box(Mat m, List<Vector2> pts)
        {
            if (pts == null || pts.Count == 0) return null;
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var p in pts) { x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y); }
            int l = Math.Clamp((int)Math.Floor(x0), 0, m.cols()), t = Math.Clamp((int)Math.Floor(y0), 0, m.rows());
            int r = Math.Clamp((int)Math.Floor(x1) + 1, 0, m.cols()), b = Math.Clamp((int)Math.Floor(y1) + 1, 0, m.rows());
            return r > l && b > t ? new[] { l, t, r - l, b - t } : null;
        }

        static void Paste(Mat m, byte[] src, int[] to, int[] from, float alpha)
        {
            int ch = m.channels(), w = m.cols();
            for (int y = 0; y < to[3]; y++)
                for (int x = 0; x < to[2]; x++)
                {
                    int sx = from[0] + x * from[2] / to[2], sy = from[1] + y * from[3] / to[3];
                    int d = ((to[1] + y) * w + to[0] + x) * ch, s = (sy * w + sx) * ch;
                    for (int c = 0; c < ch; c++) m.data[d + c] = (byte)(src[d + c] + (src[s + c] - src[d + c]) * alpha + 0.5f);
                }
        }
    }
}
