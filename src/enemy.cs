/*
 * Holds an enemy's health on its slider, its turn and move tuning read by the game manager, and
 * its death handling. A hit at or above the remaining health plays the death effects and destroys
 * the enemy. It then either may drop a power-up, or, when no other enemy remains, asks for the
 * next level. shoot fires each child shooter, one per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class enemy : mainBihaviar
    {
        public AudioSource destroySound;
        public Slider m_HealsSlider;
        public GameObject powerUp;
        public ParticleSystem destroy;
        public int heals;
        public int rotationSpeed;
        public int mouveSpead;
        public int damage;

        private bool isActive;
        private Vector3 playerPosition;
        private int count;
        private enemyShoot[] shooters;

        private void Start()
        {

            m_HealsSlider.maxValue = heals;
            m_HealsSlider.value = heals;

            // Collects every shooter in the hierarchy so shoot can fire them one per frame.
            shooters = GetComponentsInChildren<enemyShoot>();
        }

        public void setDamage(int damage)
        {

            // Less-or-equal means a hit exactly equal to the remaining health kills.
            if (m_HealsSlider.value <= damage)
            {
            // The search still counts this enemy, so a length of 1 means it was the last one.
            GameObject[] enemys = GameObject.FindGameObjectsWithTag("enemy");
                destroySound.Play();
                destroy.Play();
                // Detaching lets the death particles outlive the enemy; they are destroyed 3
                // seconds later.
                destroy.transform.SetParent(null);
                Destroy(destroy.gameObject,3);
                Destroy(gameObject);
                if (enemys.Length > 1)
                {
                    int rand = UnityEngine.Random.Range(1, 10);
                    // Range(1, 10) yields 1 to 9, and buildIndex/10 is integer division: 3 enemies
                    // in scene 12 give 3 + 1 = 4, a 4 in 9 chance of a drop.
                    if (rand <= (enemys.Length + SceneManager.GetActiveScene().buildIndex/10))
                    {
                        Instantiate(powerUp, transform.position, transform.rotation);
                    }
                }
                else
                {
                    GameObject.Find("gameManager").GetComponent<gameManager>().goToNextLevel();
                }
            }
            m_HealsSlider.value -= damage;
        }

        public IEnumerator shoot()
        {

        int i = 0;
        while (i < shooters.Length)
        {
            shooters[i].shoot();
            yield return null;
                i++;
            }
        }

}
