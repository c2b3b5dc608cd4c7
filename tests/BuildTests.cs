/*
 * Checks that MergeTwoPhoto puts a 40x30 red picture and an 80x60 green picture side by side in
 * one texture, probing pixels on each side of the seam at x = 80.
 */
using UnityEngine;
using Xunit;

public class BuildTests : AppTest
{
    public BuildTests() : base(false) { }

    [Fact]
    public void MergeTwoPhotoPutsBothSideBySide()
    {
        var red = new Color32(200, 0, 0, 255);
        var green = new Color32(0, 200, 0, 255);
        var merged = new GameObject("edit").AddComponent<EditTool>().MergeTwoPhoto(Picture(40, 30, red), Picture(80, 60, green));
        // The red picture is raised to the green one's height of 60, which doubles its width to
        // 80, and 80 + 80 makes the 160-pixel total width.
        Assert.Equal((160, 60), (merged.width, merged.height));
        Assert.Equal(red, (Color32)merged.GetPixel(10, 30));
        Assert.Equal(red, (Color32)merged.GetPixel(79, 59));
        Assert.Equal(green, (Color32)merged.GetPixel(80, 0));
        Assert.Equal(green, (Color32)merged.GetPixel(159, 30));
    }
}
