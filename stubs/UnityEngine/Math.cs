// Plain stand-in for the engine (UnityEngine): the types and members the project's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => default;
        public static Vector2 one => default;
        public static Vector2 up => default;
        public static float Distance(Vector2 a, Vector2 b) => 0;
        public static Vector2 operator +(Vector2 a, Vector2 b) => default;
        public static Vector2 operator *(Vector2 a, float d) => default;
        public static Vector2 operator /(Vector2 a, float d) => default;
        public static implicit operator Vector3(Vector2 v) => default;
    }
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; this.z = 0; }
        public static Vector3 zero => default;
        public static Vector3 right => default;
        public static Vector3 forward => default;
        public static float Distance(Vector3 a, Vector3 b) => 0;
        public static float Angle(Vector3 from, Vector3 to) => 0;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => default;
        public static Vector3 operator -(Vector3 a, Vector3 b) => default;
        public static Vector3 operator -(Vector3 a) => default;
        public static Vector3 operator *(Vector3 a, float d) => default;
        public static Vector3 operator /(Vector3 a, float d) => default;
    }
    public struct Quaternion
    {
        public static Quaternion Euler(float x, float y, float z) => default;
    }
    public struct Matrix4x4 { public Vector3 MultiplyPoint(Vector3 point) => default; }
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; this.a = 1; }
        public static Color white => default;
        public static Color black => default;
        public static Color clear => default;
        public static Color Lerp(Color a, Color b, float t) => default;
        public static bool operator ==(Color lhs, Color rhs) => false;
        public static bool operator !=(Color lhs, Color rhs) => false;
        public override bool Equals(object other) => false;
        public override int GetHashCode() => 0;
    }
    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
        public float width { get => 0; set { } }
        public float height { get => 0; set { } }
        public float xMin { get => 0; set { } }
        public float yMin { get => 0; set { } }
        public Vector2 size { get => default; set { } }
    }
    public struct Bounds
    {
        public Vector3 center { get => default; set { } }
    }
    public static class Mathf
    {
        public const float PI = 3.14159274F;
        public const float Deg2Rad = PI / 180f;
        public static float Abs(float f) => 0;         public static float Sin(float f) => 0; public static float Cos(float f) => 0;         public static float Sqrt(float f) => 0;         public static float Min(float a, float b) => 0; public static int Min(int a, int b) => 0;
        public static float Max(float a, float b) => 0; public static int Max(int a, int b) => 0;
public static int Clamp(int value, int min, int max) => 0;
        public static float Floor(float f) => 0; public static int FloorToInt(float f) => 0;
        public static float Ceil(float f) => 0; public static int CeilToInt(float f) => 0;
public static int RoundToInt(float f) => 0;
        public static float Sign(float f) => 0;
    }
    public static class Random
    {
        public static float Range(float minInclusive, float maxInclusive) => 0;
        public static int Range(int minInclusive, int maxExclusive) => 0;
    }
    public class RectOffset { public int top { get => 0; set { } } }
}
