// Stand-in for the Unity engine: the event that a button's click calls.
namespace UnityEngine.Events;

public delegate void UnityAction();

public class UnityEvent
{
    private UnityAction calls;

    public void AddListener(UnityAction call) => calls += call;

    public void Invoke() => calls?.Invoke();
}
