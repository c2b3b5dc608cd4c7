// The touch, picture utility, triangulation and small behaviour jobs.
using System;
using System.Collections.Generic;
using System.Linq;
using Poly2Tri;
using Poly2Tri.Triangulation;
using Poly2Tri.Triangulation.Sets;
using UnityEngine;
using Xunit;

public class UtilityTests : AppTest
{
    static string State(string command)
    {
        Run(command);
        // Each state is one letter: P just pressed, R just released, - held, . idle.
        return Control.touch_press ? "P" : Control.touch_rel ? "R" : Control.touch_on ? "-" : ".";
    }

    [Fact]
    public void TouchPressReleaseZoomAndKeys()
    {
        const string frame = "wait 0.03";
        Assert.Equal(".", State("tap 540 960"));
        Run("wait 1");
        // A release shows as "-" on the command itself. It reads R one frame later and idle after
        // that.
        Assert.Equal("P--R.", string.Concat(new[] { "touch 540 960", frame, "release", frame, frame }.Select(State)));

        Run("touch 500 960 580 960", "touch 400 960 680 960", frame);
        // The fingers move from 80 px to 280 px apart. The 200 px change is scaled by 1/1080 and
        // 50, giving about -9.259.
        Assert.Equal(-200f / 1080 * 50, Control.zoom, 3);
        Assert.True(Control.zoom_mode);
        Run("release", frame, "set Input.scrollWheel 0.1", frame);
        // A scroll wheel of 0.1 sets zoom to -1, and lifting the fingers leaves pinch mode.
        Assert.Equal(-1f, Control.zoom);
        Assert.False(Control.zoom_mode);

        Run("key Escape");
        Assert.True(Control.back_press);
        // back_press lasts one frame and is cleared by the next.
        Assert.Equal(".", State(frame));
        Assert.False(Control.back_press);
        Run("touch 2000 100");
        // A touch at x 2000 reads back as the (-100000, -100000) sentinel.
        Assert.Equal(new Vector2(-100000, -100000), Control.touch);

        Control.PlayClick(); Control.PlayBurn(); Control.PlayBreak(); Control.PlayExplosion();
        // The audio source records clips in call order.
        Assert.Equal("click burn break explosion", string.Join(" ", Camera.main.GetComponent<AudioSource>().played.Select(c => c.name)));
    }

    // 8x8: red, with its top right 6x6 blue.
    static Texture2D Quarter() => Picture(8, 8, Red, (2, 0, 6, 6, Blue));
    static readonly Color32 Red = new Color32(200, 0, 0, 255);

    /// <summary>
    /// Bottom corners red and top-right blue hold for any size the 8x8 picture is shrunk or
    /// stretched to.
    /// </summary>
    static void AssertCorners(Texture2D t, int w, int h)
    {
        Assert.Equal((w, h), (t.width, t.height));
        Assert.Equal(Red, (Color32)t.GetPixel(0, 0));
        Assert.Equal(Red, (Color32)t.GetPixel(w - 1, 0));
        Assert.Equal(Blue, (Color32)t.GetPixel(w - 1, h - 1));
    }

    [Fact]
    public void ResizeKeepsColoursInPlace()
    {
        foreach (var mode in new[] { ImageFilterMode.Nearest, ImageFilterMode.Biliner, ImageFilterMode.Average })
        {
            AssertCorners(ResizeTexture.ResizeSourceTexture(Quarter(), mode, 2, 4), 2, 4);
            // Each mode is checked on one shrink (2x4) and one non-uniform enlargement (16x12).
            AssertCorners(ResizeTexture.ResizeSourceTexture(Quarter(), mode, 16, 12), 16, 12);
        }
    }

    [Fact]
    public void GpuScale()
    {
        var source = Quarter();
        AssertCorners(TextureScaler.scaled(source, 16, 12), 16, 12);
        Assert.True(RenderTexture.active == null);
        // scaled returns a new texture and leaves the source 8x8, while scale resizes the source
        // itself. Both leave no active render texture.
        AssertCorners(source, 8, 8);
        TextureScaler.scale(source, 4, 4);
        AssertCorners(source, 4, 4);
        Assert.True(RenderTexture.active == null);
    }

    static double Area(DelaunayTriangle t)
    {
        var p = t.Points;
        // This is half the cross product of two edges, so it is positive for counterclockwise
        // points.
        return ((p[1].X - p[0].X) * (p[2].Y - p[0].Y) - (p[1].Y - p[0].Y) * (p[2].X - p[0].X)) / 2;
    }

    static Polygon Shape(params double[] xy) => new Polygon(Enumerable.Range(0, xy.Length / 2).Select(i => new PolygonPoint(xy[2 * i], xy[2 * i + 1])).ToList());

    [Fact]
    public void Triangulation()
    {
        var square = Shape(0, 0, 1, 0, 1, 1, 0, 1);
        P2T.Triangulate(square);
        Assert.Equal(2, square.Triangles.Count);
        // The unit square splits into two triangles of area 0.5.
        Assert.All(square.Triangles, t => Assert.Equal(0.5, Area(t), 9));

        // An L, clockwise: its inner corner (1, 1) makes it concave.
        var ell = Shape(0, 0, 0, 2, 1, 2, 1, 1, 2, 1, 2, 0);
        var set = new PolygonSet();
        set.Add(square = Shape(0, 0, 1, 0, 1, 1, 0, 1));
        set.Add(ell);
        P2T.Triangulate(set);
        Assert.Equal((2, 4), (square.Triangles.Count, ell.Triangles.Count));
        // The L is 2x2 minus a 1x1 corner, so its area is 3, split over four triangles.
        Assert.Equal(3, ell.Triangles.Sum(Area), 9);
        // No triangle's centroid lies in the cut-away quadrant (x > 1, y > 1).
        Assert.All(ell.Triangles, t => Assert.False(t.Points.Average(p => p.X) > 1 && t.Points.Average(p => p.Y) > 1));

        var points = new List<TriangulationPoint> { new(0, 0), new(4, 0), new(4, 3), new(0, 3), new(1, 1), new(3, 2) };
        var cloud = new PointSet(points);
        P2T.Triangulate(cloud);
        // Six points with four on the hull give 2·6 − 4 − 2 = 6 triangles, filling the 4x3
        // rectangle (area 12).
        Assert.Equal(6, cloud.Triangles.Count);
        Assert.Equal(12, cloud.Triangles.Sum(Area), 9);
        foreach (var t in cloud.Triangles)
            foreach (var d in points.Except(t.Points))
            {
                double In(TriangulationPoint a) => (a.X - d.X) * (a.X - d.X) + (a.Y - d.Y) * (a.Y - d.Y);
                var (a, b, c) = (t.Points[0], t.Points[1], t.Points[2]);
                // This is the in-circle determinant with each point shifted by d. For
                // counterclockwise triangles it is positive only when d lies inside the
                // circumcircle.
                double det = In(a) * ((b.X - d.X) * (c.Y - d.Y) - (c.X - d.X) * (b.Y - d.Y))
                    - In(b) * ((a.X - d.X) * (c.Y - d.Y) - (c.X - d.X) * (a.Y - d.Y))
                    + In(c) * ((a.X - d.X) * (b.Y - d.Y) - (b.X - d.X) * (a.Y - d.Y));
                // The 1e-9 tolerance lets points lying on the circle pass, as Delaunay allows.
                Assert.True(det <= 1e-9, "a point inside a triangle's circumcircle");
            }
    }

    [Fact]
    public void SmallBehaviours()
    {
        Run("wait 0.2");
        var loading = Obj("Loading").transform;
        float turned = loading.eulerAngles.z;
        Run("wait 0.5");
        Assert.True(loading.gameObject.activeSelf);
        // Over 0.5 s the spinner turns by -90°, i.e. -180° per second.
        Assert.Equal(-90f, loading.eulerAngles.z - turned, 3);

        Run("scene 2DFaceSwapper", "wait 0.03");
        var fog = Obj("Fog").transform;
        // 7 × 1080 / 1920 / (16/9) ≈ 2.2148.
        Assert.Equal(7f * 1080 / 1920 / (16f / 9), fog.localScale.y, 4);
        var photo = Obj("StonePhoto");
        photo.transform.position = new Vector3(1, 2, 3);
        Run("wait 0.03");
        // After one frame the fog follows the photo, one unit higher in y.
        Assert.Equal(new Vector3(1, 3, 3), fog.position);

        foreach (var r in new[] { photo, Obj("StonePhotoShatter") }.Select(g => g.GetComponent<Renderer>()))
            Assert.Equal(("Photo", 1), (r.sortingLayerName, r.sortingOrder));
        // The photo material draws at render queue 10001.
        Assert.Equal(10001, photo.GetComponent<Renderer>().sharedMaterial.renderQueue);
    }
}
