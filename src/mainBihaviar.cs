using UnityEngine;

/// <summary>
/// Base for anything gated by the level start; true means allowed to act.
/// </summary>
public class mainBihaviar : MonoBehaviour
{

    private bool isFreeze;

    public bool getFreeze() { return isFreeze; }
    public void setFreeze(bool isFreeze) { this.isFreeze = isFreeze; }

}
