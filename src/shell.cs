/*
 * A projectile that explodes on touching the player, a border or another shell, and a player hit
 * also deals 10 damage. The explosion particles and sound are unparented so they outlive the
 * destroyed shell; they are removed after 1 and 2 seconds.
 */
using UnityEngine;

public class shell : MonoBehaviour
{
    public ParticleSystem explosion;
    public AudioSource explosionSound;
    // Start is called before the first frame update
    void Start()
    {
        // The explosion stays stopped until impact.
        explosion.Stop();
    }



    public void OnTriggerEnter(Collider coll)
    {

        if (coll.gameObject.tag == "Player")
        {

             explosion.transform.parent = null;
            explosion.Play();
            explosionSound.transform.parent = null;
            explosionSound.Play();
            Destroy(explosionSound.gameObject,2);
            Destroy(explosion.gameObject, 1);

            coll.gameObject.GetComponent<player>().setDamage(10);
            Destroy(gameObject);

        }

        if (coll.gameObject.tag == "border" || coll.gameObject.tag == "shell")
        {

            explosion.transform.parent = null;
            explosionSound.transform.parent = null;
            explosionSound.Play();
            Destroy(explosionSound.gameObject, 2);
            Destroy(explosion.gameObject, 1);
            
            explosion.Play();
            Destroy(gameObject);
        }
    }

}
