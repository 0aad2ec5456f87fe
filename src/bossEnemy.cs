using System;
using UnityEngine;
using UnityEngine.UI;

public class bossEnemy : enemy
{
    public Rigidbody enemySmall;
    /// <summary>
    /// Damage equal to or above the remaining health kills the boss and splits it into smaller
    /// enemies.
    /// </summary>
    public void setDamageBoss(int damage)
    {
        if (m_HealsSlider.value <= damage)
        {
            GameObject[] enemys = GameObject.FindGameObjectsWithTag("enemy");
            // Random.Range with ints excludes the upper bound, so rand is 1 to 4; with four or
            // more tagged enemies a power-up always drops.
            int rand = UnityEngine.Random.Range(1, 5);
            if (rand <= enemys.Length)
            {
                Instantiate(powerUp, transform.position, transform.rotation);
            }

            // The boss is replaced by three copies, free to act, spawned at its exact pose by the
            // game manager.
            GameObject.Find("gameManager").GetComponent<gameManager>().enemySpawn(enemySmall.gameObject, transform.position, transform.rotation);
            Destroy(gameObject);
        }
        m_HealsSlider.value -= damage;
    }
}
