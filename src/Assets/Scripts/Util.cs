/*
 * Static extension helpers for Unity math, colors and tuples: ray crossings at a fixed coordinate,
 * HSV conversion with hue-wrapping color blending, tuple reshaping, and frame-rate-independent
 * smoothing. LerpHsv combines AsHsv, the Vector3 deconstructor and HsvToColor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary;
using UnityEngine;
using Random = System.Random;

public static class Util
{
    /// <summary>
    /// Scales the direction by the distance to the target x over direction.x, so origin x 1,
    /// direction x 2 and x 5 give 2 direction steps; a direction.x of 0 makes the float division
    /// infinite or NaN.
    /// </summary>
    public static Vector3 WithX(this Ray ray, float x)
    {
        return ray.origin + ray.direction * ((x - ray.origin.x) / ray.direction.x);
    }

    public static Vector3 WithY(this Ray ray, float y)
    {
        return ray.origin + ray.direction * ((y - ray.origin.y) / ray.direction.y);
    }

    public static Vector3 WithZ(this Ray ray, float z)
    {
        return ray.origin + ray.direction * ((z - ray.origin.z) / ray.direction.z);
    }

    public static Vector4 WithW(this Vector3 v, float w)
    {
        return new Vector4(v.x, v.y, v.z, w);
    }

    /// <summary>
    /// The threshold is inclusive.
    /// </summary>
    public static bool IsNearly(this float d1, float d2, float threshold = 1.0E-10f)
    {
        return Math.Abs(d1 - d2) <= threshold;
    }

    public static Vector3 AsHsv(this Color c)
    {
        Color.RGBToHSV(c, out var h, out var s, out var v);
        return new Vector3(h, s, v);
    }

    public static Color HsvToColor(this Vector3 v)
    {
        return Color.HSVToRGB(v.x, v.y, v.z);
    }

    public static void Deconstruct(this Vector3 v, out float x, out float y, out float z)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }

    public static void Deconstruct(this Vector2 v, out float x, out float y)
    {
        x = v.x;
        y = v.y;
    }

    public static Color LerpHsv(Color a, Color b, float f)
    {
        var (h1, s1, v1) = a.AsHsv();
        var (h2, s2, v2) = b.AsHsv();

        // Hue is circular in [0,1], so when hues differ by more than 0.5 the lower one gains 1 and
        // the blend takes the short way: 0.9 and 0.1 become 0.9 and 1.1.
        var (h1r, h2r) = Mathf.Abs(h2 - h1) > 0.5f
            ? h2 > h1 ? (h1 + 1, h2) : (h1, h2 + 1)
            : (h1, h2);

        // The % 1 brings a blended hue above 1 back into range, so a midpoint of 1.0 becomes 0.0.
        return Vector3.Lerp(new Vector3(h1r, s1, v1), new Vector3(h2r, s2, v2), f).WithX(x => x % 1).HsvToColor();
    }

    public static IEnumerable<(T, S)> Zip<T, S>(this IEnumerable<T> ts, IEnumerable<S> ss)
    {
        return ts.Zip(ss, (t, s) => (t, s));
    }

    /// <summary>
    /// Both lists keep the input order and have equal length.
    /// </summary>
    public static (List<T>, List<S>) Unzip<T, S>(this IEnumerable<(T, S)> enumerable)
    {
        var ts = new List<T>();
        var ss = new List<S>();

        foreach (var (t, s) in enumerable)
        {
            ts.Add(t);
            ss.Add(s);
        }

        return (ts, ss);
    }

    public static Vector3 Map(this Vector3 v, System.Func<float, float> mapping)
    {
        return new Vector3(mapping(v.x), mapping(v.y), mapping(v.z));
    }

    public static (T, T) FlipIf<T>(this (T, T) tuple, bool condition)
    {
        return condition ? (tuple.Item2, tuple.Item1) : tuple;
    }

    /// <summary>
    /// The index is the new value's position in the result; anything outside 0 to 2 throws.
    /// </summary>
    public static (T, T, T) InsertAt<T>(this (T, T) tuple, T value, int index)
    {
        switch (index)
        {
            case 0:
                return (value, tuple.Item1, tuple.Item2);
            case 1:
                return (tuple.Item1, value, tuple.Item2);
            case 2:
                return (tuple.Item1, tuple.Item2, value);
            default:
                throw new IndexOutOfRangeException(
                    $"Tried to insert value at index {index}, must be between 0 (inclusive) and 3 (exclusive)");
        }
    }

    public static float SmoothLerpTo(this float current, float target, float smoothness, float? delta = null)
    {
        var f = delta ?? Time.deltaTime;
        // Keeps smoothness^delta of the gap to target, so smoothness is the fraction left after
        // one second whatever the frame rate: 0.25 over 0.5 s leaves half.
        return Mathf.Lerp(target, current, Mathf.Pow(smoothness, f));
    }
    
    /// <summary>
    /// Unclamped: min 2, max 6, value 3 gives 0.25; equal min and max divide by zero.
    /// </summary>
    public static double InverseLerp(double min, double max, double value)
    {
        return (value - min) / (max - min);
    }
}
