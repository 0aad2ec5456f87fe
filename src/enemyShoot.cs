/*
 * Keeps one inactive projectile waiting at the shooter and launches it once Timer runs out. Timer
 * counts down only while shoot is called each frame by the enemy's coroutine. After launching, the
 * reference is dropped; the next call builds a new projectile and restarts the countdown from a
 * random 2 to 4 second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class enemyShoot : mainBihaviar
{
    public AudioSource shootSound;
        public Rigidbody arrov;
        public float Reload;
        public int Power;

    protected Rigidbody arrowPr;
        private float dellayTime;

        /// <summary>
        /// The first shot waits 1 second's worth of shoot calls.
        /// </summary>
        protected float Timer = 1;

        private void Start()
        {
            dellayTime = UnityEngine.Random.Range(2f, 4f);
            arrowPr = Instantiate(arrov, transform.position, transform.rotation);
            arrowPr.gameObject.SetActive(false);
            StartCoroutine(shellPreload());
        }

        public void shoot()
        {
            if (arrowPr == null)
            {
                arrowPr = Instantiate(arrov, transform.position, transform.rotation);
                arrowPr.gameObject.SetActive(false);
            Timer = dellayTime;

            }
            // Time passes only on frames where shoot is called, so this is not a wall-clock timer.
            Timer -= Time.deltaTime;
            if (Timer <= 0)
            {
                arrowPr.transform.position = transform.position;
                arrowPr.transform.rotation = transform.rotation;
                shootSound.Play();
                arrowPr.gameObject.SetActive(true);
                arrowPr.AddForce(transform.forward * Power, ForceMode.Impulse);
                // Releases the launched projectile so the next call creates a fresh one.
                arrowPr = null;
                Timer = Reload;
            }
        }

        public IEnumerator shellPreload()
        {
            // Waits in real time, unaffected by timeScale, then hides the preloaded projectile
            // again.
            yield return new WaitForSecondsRealtime(1);
            arrowPr.gameObject.SetActive(false);
        }
}
