/*
 * Spins its object about the Z axis at rotationSpeed degrees per second. The reverse flag picks
 * the direction, and the two setters let other code change both values at runtime.
 */
using UnityEngine;

public class PowerUpRotation:MonoBehaviour
{
    public bool reverse;
    public float rotationSpeed = 99;
    private void Update()
    {
        if (reverse)
        {
            transform.Rotate(Vector3.back * Time.deltaTime * rotationSpeed);
        }
        else
        {
            transform.Rotate(Vector3.forward * Time.deltaTime * rotationSpeed);
        }
    }

    public void SetRotationSpeed(float speed)
    {
        this.rotationSpeed = speed;
    }
    public void SetReverse( bool reverse)
    {
        this.reverse = reverse;
    }
}
