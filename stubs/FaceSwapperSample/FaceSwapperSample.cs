// Stand-in for the FaceSwapperSample helpers: frontal-face rate, setting the detector's image, drawing face rects.
using System;
using System.Collections.Generic;
using DlibFaceLandmarkDetector;
using OpenCVForUnity;
using UnityEngine;

namespace FaceSwapperSample
{
    public class FrontalFaceParam
    {
        // Mirrored landmark pairs: jaw, brows, nose wings, eye corners, mouth corners.
        static readonly int[] pairs = { 0, 16, 17, 26, 31, 35, 36, 45, 48, 54 };

        // Mean over pairs of the smaller / larger distance from the nose line (27-30): 1 when mirrored.
        public float getFrontalFaceRate(List<Vector2> points)
        {
            if (points == null || points.Count < 68) return 0;
            Vector2 a = points[27], dir = points[30] - a;
            if (dir.magnitude == 0) return 0;
            float Dist(Vector2 p) => Math.Abs(dir.x * (p.y - a.y) - dir.y * (p.x - a.x)) / dir.magnitude;
            float sum = 0;
            for (int i = 0; i < pairs.Length; i += 2)
            {
                float l = Dist(points[pairs[i]]), r = Dist(points[pairs[i + 1]]);
                sum += Math.Max(l, r) == 0 ? 1 : Math.Min(l, r) / Math.Max(l, r);
            }
            return sum / (pairs.Length / 2);
        }
    }

    public static class OpenCVForUnityUtils
    {
        public static void SetImage(FaceLandmarkDetector detector, Mat imgMat)
            => detector.SetImage(imgMat.data, imgMat.cols(), imgMat.rows(), imgMat.channels());

        // Outline of the rect, `thickness` pixels wide, drawn inside it.
        public static void DrawFaceRect(Mat imgMat, UnityEngine.Rect rect, Scalar color, int thickness)
        {
            int x0 = (int)rect.x, y0 = (int)rect.y, w = (int)rect.width, h = (int)rect.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    if (x < thickness || y < thickness || x >= w - thickness || y >= h - thickness)
                        imgMat.Set(x0 + x, y0 + y, color);
        }
    }
}
