// A plain stand-in for the Unity engine, not the engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine;

public class Object
{
    public string name;

    // By name, private or not, as the engine calls Awake and OnDestroy.
    internal void SendMessage(string methodName) => GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);

    /// <summary>
    /// Only calls OnDestroy, at once. Unity also destroys the object at the end of the frame, after
    /// which it compares equal to null.
    /// </summary>
    public static void Destroy(Object obj) => obj.SendMessage("OnDestroy");
}

public class Component : Object
{
    public GameObject gameObject;

    public Transform transform => gameObject.transform;
}

public class MonoBehaviour : Component
{
}

public class GameObject : Object
{
    public readonly Transform transform = new();
    private readonly List<Component> m_components = new();

    public GameObject(string name) => this.name = name;

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T();
        component.gameObject = this;
        m_components.Add(component);
        component.SendMessage("Awake");
        return component;
    }

    public T GetComponent<T>() where T : Component => (T)m_components.Find(component => component is T);
}

public class Transform
{
    public Vector3 forward;
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
}

public struct Vector2
{
    public Vector2(float x, float y)
    {
    }
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public float sqrMagnitude => x * x + y * y + z * z;
    /// <summary>
    /// A zero vector gives NaN components here, where Unity returns a zero vector for very short
    /// lengths.
    /// </summary>
    public Vector3 normalized => DividedBy((float)Math.Sqrt(sqrMagnitude));
    private Vector3 DividedBy(float length) => new Vector3(x / length, y / length, z / length);

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    private Vector3 m_degrees;

    public static Quaternion Euler(float x, float y, float z) => new Quaternion { m_degrees = new Vector3(x, y, z) };

    // About z, then x, then y, as the engine turns: +90 about y takes +z to +x.
    public static Vector3 operator *(Quaternion rotation, Vector3 v)
    {
        Turn(ref v.x, ref v.y, rotation.m_degrees.z);
        Turn(ref v.y, ref v.z, rotation.m_degrees.x);
        Turn(ref v.z, ref v.x, rotation.m_degrees.y);
        return v;
    }

    private static void Turn(ref float a, ref float b, float degrees)
    {
        double radians = degrees * Math.PI / 180.0;
        (a, b) = ((float)(a * Math.Cos(radians) - b * Math.Sin(radians)), (float)(a * Math.Sin(radians) + b * Math.Cos(radians)));
    }
}

public struct Rect
{
    public Rect(float x, float y, float width, float height)
    {
    }
}

public static class Mathf
{
    public static float Sin(float f) => (float)Math.Sin(f);
}

public static class Time
{
    /// <summary>
    /// A writable field here so that callers can set the clock; Unity's Time.time is read-only and
    /// advanced by the engine.
    /// </summary>
    public static float time;
}

public enum TextureFormat
{
    RGBA32
}

public enum TextureWrapMode
{
    Clamp
}

public class Texture2D : Object
{
    public int width;
    public int height;
    public TextureWrapMode wrapMode;

    public Texture2D(int width, int height, TextureFormat format, bool mipChain) => (this.width, this.height) = (width, height);
}

public static class ImageConversion
{
    // Reads the size from the PNG's header: no caller needs the pixels.
    public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
    {
        if (Encoding.ASCII.GetString(data, 1, 3) != "PNG")
        {
            return false;
        }
        tex.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
        tex.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
        return true;
    }
}

public class Sprite : Object
{
    public Texture2D texture;

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
}
