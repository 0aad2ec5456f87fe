// Stand-in for the Unity engine: a placeholder, as the scripts name this namespace and use none of it.
namespace UnityEngine.Rendering;

public enum ShadowCastingMode
{
    Off,
    On
}
