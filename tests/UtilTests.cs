/*
 * Checks Util's colour, ray and tuple helpers against hand-worked values.
 */
using System;
using UnityEngine;
using Xunit;

// Job 12: Util's helpers.
public class UtilTests
{
    [Fact]
    public void LerpHsvGoesTheShortWayRoundTheHueCircle()
    {
        // Hues 0.9 and 0.1 meet across 0, so the short-way midpoint is hue 0, pure red.
        var middle = Util.LerpHsv(Color.HSVToRGB(0.9f, 1, 1), Color.HSVToRGB(0.1f, 1, 1), 0.5f);
        Assert.Equal((1f, 0f, 0f), (middle.r, middle.g, middle.b));
        Assert.Equal(0.3f, Util.LerpHsv(Color.HSVToRGB(0.2f, 1, 1), Color.HSVToRGB(0.4f, 1, 1), 0.5f).AsHsv().x, 3);
    }

    [Fact]
    public void RayHelpersGiveThePointAtACoordinate()
    {
        var ray = new Ray(new Vector3(1, 1, 1), new Vector3(1, 2, 3));
        // Along (1,2,3) from (1,1,1), x=2, y=3 and z=4 all occur one step out, giving one point.
        foreach (var point in new[] { ray.WithX(2), ray.WithY(3), ray.WithZ(4) })
        {
            Assert.Equal((2f, 3f, 4f), (point.x, point.y, point.z));
        }
    }

    [Fact]
    public void InsertAtPutsTheValueInEachPlaceAndFailsPastThem()
    {
        Assert.Equal((0, 1, 2), (1, 2).InsertAt(0, 0));
        Assert.Equal((1, 0, 2), (1, 2).InsertAt(0, 1));
        Assert.Equal((1, 2, 0), (1, 2).InsertAt(0, 2));
        // A pair has three insertion slots, 0 to 2, so 3 is past the end.
        Assert.Throws<IndexOutOfRangeException>(() => (1, 2).InsertAt(0, 3));
    }
}
