// Stand-in for the Unity engine: physics, effects, camera, input, prefs and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

public enum ForceMode
{
    Force,
    Acceleration,
    Impulse,
    VelocityChange
}

public class Rigidbody : Component
{
    public float mass = 1;
    public float drag;
    public Vector3 velocity;

    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
    {
        float scale = mode == ForceMode.Force ? Time.fixedDeltaTime / mass : mode == ForceMode.Acceleration ? Time.fixedDeltaTime : mode == ForceMode.Impulse ? 1 / mass : 1;
        velocity += force * scale;
    }
}

/// <summary>
/// A sphere round its object's position.
/// </summary>
public class Collider : Component
{
    public float radius = 0.5f;
    public bool isTrigger;
}

public class Collision
{
    internal Collision(GameObject other, Vector3 impulse)
    {
        gameObject = other;
        this.impulse = impulse;
    }

    public GameObject gameObject { get; }
    public Vector3 impulse { get; }
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

public class AudioSource : Component
{
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

/// <summary>
/// An orthographic camera; the host sets the screen's size in pixels.
/// </summary>
public class Camera : Component
{
    public bool orthographic;
    public float orthographicSize = 5;
    public int pixelWidth = 1080;
    public int pixelHeight = 1920;

    private float unit => 2 * orthographicSize / pixelHeight;

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        var local = new Vector3((position.x - pixelWidth / 2f) * unit, (position.y - pixelHeight / 2f) * unit, position.z);
        return transform.position + transform.rotation * local;
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        return new Vector3(local.x / unit + pixelWidth / 2f, local.y / unit + pixelHeight / 2f, local.z);
    }
}

public static class Input
{
    /// <summary>
    /// This is a writable field here so the host can move the pointer; in Unity mousePosition is
    /// read-only.
    /// </summary>
    public static Vector3 mousePosition;
}

public enum SystemLanguage
{
    Chinese,
    ChineseSimplified,
    ChineseTraditional,
    English,
    Russian,
    Unknown
}

public static class Application
{
    /// <summary>
    /// Chinese is told as its simplified or traditional variant, as most platforms do.
    /// </summary>
    public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
    {
        "ru" => SystemLanguage.Russian,
        "zh" => CultureInfo.CurrentUICulture.Parent.Name == "zh-Hant" ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified,
        "en" => SystemLanguage.English,
        _ => SystemLanguage.Unknown
    };

    /// <summary>
    /// This only sets a flag that the host's loop checks; Unity's Quit ends the player.
    /// </summary>
    public static void Quit() => Engine.quit = true;
}

/// <summary>
/// Kept in a text file beside the program, a "key=value" line each.
/// </summary>
public static class PlayerPrefs
{
    private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
    private static Dictionary<string, int> values;

    private static Dictionary<string, int> Values => values ??= File.Exists(file)
        ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
        : new Dictionary<string, int>();

    public static int GetInt(string key) => Values.TryGetValue(key, out int value) ? value : 0;

    /// <summary>
    /// This writes the file on every call; Unity keeps prefs in memory until Save or quit.
    /// </summary>
    public static void SetInt(string key, int value)
    {
        Values[key] = value;
        Save();
    }

    public static void DeleteAll()
    {
        Values.Clear();
        Save();
    }

    private static void Save() => File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
}

public sealed class SerializeField : Attribute
{
}

public sealed class ExecuteInEditMode : Attribute
{
}

public sealed class RequireComponent : Attribute
{
    public RequireComponent(Type requiredComponent)
    {
    }
}
