/*
 * Flame particles that touch the player deal 1 damage three times in four: Range(1, 5) gives 1 to
 * 4, and a 4 is ignored.
 */
using UnityEngine;

public class fire : MonoBehaviour
{
    public void OnParticleCollision(GameObject collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            int rand = UnityEngine.Random.Range(1, 5);
            if (rand > 3)
            {
                return;
            }
            collision.gameObject.GetComponent<player>().setDamage(1);
        }
    }
}
