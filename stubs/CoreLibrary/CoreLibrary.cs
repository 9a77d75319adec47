// Stand-in for CoreLibrary: the one extension Util.cs uses.
using System;
using UnityEngine;

namespace CoreLibrary
{
    public static class VectorExtensions
    {
        public static Vector3 WithX(this Vector3 v, Func<float, float> mapping) => new Vector3(mapping(v.x), v.y, v.z);
    }
}
