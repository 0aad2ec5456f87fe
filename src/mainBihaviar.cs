/*
 * Base class holding the canAct flag that keeps player and enemies idle until released.
 */
using UnityEngine;

public class mainBihaviar : MonoBehaviour
{

    private bool canAct;

    public bool getCanAct() { return canAct; }
    public void setCanAct(bool canAct) { this.canAct = canAct; }

}
