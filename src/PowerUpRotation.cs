using UnityEngine;

public class PowerUpRotation:MonoBehaviour
{
    public bool reverse;
    public float rotationSpeed = 99;
    private void Update()
    {
        if (reverse)
        {
            transform.Rotate(new Vector3(0, 0, -1) * Time.deltaTime * rotationSpeed);
        }
        else
        {
            transform.Rotate(new Vector3(0, 0, 1) * Time.deltaTime * rotationSpeed);
        }
    }

    /// <summary>
    /// Speed is in degrees per second, scaled by frame time.
    /// </summary>
    public void SetRotationSpeed(float speed)
    {
        this.rotationSpeed = speed;
    }
    public void SetReverse( bool reverse)
    {
        this.reverse = reverse;
    }
}
