// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    /// <summary>
    /// Each component keeps its own name here; in Unity a component's name is its game object's.
    /// </summary>
    public string name { get; set; }

    /// <summary>
    /// A destroyed object equals null, as in Unity.
    /// </summary>
    public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;

    public static bool operator !=(Object a, Object b) => !(a == b);

    public override bool Equals(object other) => this == other as Object;

    public override int GetHashCode() => base.GetHashCode();

    private static bool Alive(Object o) => !(o is null) && !o.destroyed;

    /// <summary>
    /// Copies the whole hierarchy into the scene; references that lead inside it point at the copies.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        GameObject copy = (original as GameObject ?? (original as Component).gameObject).Copy(null, map);
        copy.name += "(Clone)";
        foreach (Component c in map.Values.OfType<Component>())
        {
            c.Remap(map);
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        Engine.Awake(map.Values.OfType<GameObject>().ToArray());
        return (T)map[original];
    }

    public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

    public static T[] FindObjectsOfType<T>() => Engine.Live().SelectMany(g => g.components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    private bool active = true;

    public string tag = "Untagged";

    /// <summary>
    /// Made while a scene is built, it belongs to the scene; else it is a prefab.
    /// </summary>
    public GameObject(string name) : this(name, SceneManagement.SceneManager.building)
    {
    }

    private GameObject(string name, bool inScene)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        if (inScene)
        {
            Engine.objects.Add(this);
        }
    }

    public Transform transform { get; }

    public GameObject gameObject => this;

    public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// This only sets the flag; Unity also sends OnEnable or OnDisable.
    /// </summary>
    public void SetActive(bool value) => active = value;

    /// <summary>
    /// Nothing is awoken here; Unity calls Awake at once when the object is active.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>()
    {
        return activeInHierarchy ? components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray() : new T[0];
    }

    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public void SendMessage(string methodName, object value = null)
    {
        foreach (MonoBehaviour c in components.OfType<MonoBehaviour>().ToArray())
        {
            Engine.Send(c, methodName, value);
        }
    }

    public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name);

    /// <summary>
    /// An undefined tag gives an empty array here, unlike Unity, which throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.tag == tag).ToArray();

    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

    internal GameObject Copy(Transform parent, Dictionary<Object, Object> map)
    {
        var g = new GameObject(name, true) { tag = tag, active = active };
        map[this] = g;
        map[transform] = g.transform;
        g.transform.localPosition = transform.localPosition;
        g.transform.localRotation = transform.localRotation;
        g.transform.Attach(parent);
        foreach (Component c in components.Skip(1))
        {
            g.components.Add(c.Clone(g));
            map[c] = g.components.Last();
        }
        foreach (Transform child in transform)
        {
            child.gameObject.Copy(g.transform, map);
        }
        return g;
    }

    internal void Kill()
    {
        destroyed = true;
        components.ForEach(c => c.destroyed = true);
        foreach (Transform child in transform)
        {
            child.gameObject.Kill();
        }
        transform.Attach(null);
        Engine.objects.Remove(this);
    }
}

public class Component : Object
{
    internal bool awoken, started;

    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

    internal Component Clone(GameObject owner)
    {
        var c = (Component)MemberwiseClone();
        c.gameObject = owner;
        c.awoken = c.started = false;
        return c;
    }

    internal void Remap(Dictionary<Object, Object> map)
    {
        for (Type t = GetType(); t != typeof(Object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.GetValue(this) is Object o && map.TryGetValue(o, out Object copy))
                {
                    f.SetValue(this, copy);
                }
            }
        }
    }
}

public class MonoBehaviour : Component
{
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
}

public class Transform : Component, IEnumerable
{
    internal readonly List<Transform> children = new List<Transform>();
    private Transform parentTransform;

    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent
    {
        get => parentTransform;
        set => SetParent(value);
    }

    public Vector3 position
    {
        get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
        set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
    }

    public Quaternion rotation
    {
        get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
        set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
    }

    public Vector3 eulerAngles
    {
        get => rotation.eulerAngles;
        set => rotation = Quaternion.Euler(value.x, value.y, value.z);
    }

    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 right => rotation * Vector3.right;

    /// <summary>
    /// Keeps the world pose.
    /// </summary>
    public void SetParent(Transform p)
    {
        Vector3 pos = position;
        Quaternion rot = rotation;
        Attach(p);
        position = pos;
        rotation = rot;
    }

    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

    public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);

    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    internal void Attach(Transform p)
    {
        parentTransform?.children.Remove(this);
        parentTransform = p;
        p?.children.Add(this);
    }
}
