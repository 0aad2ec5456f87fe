using UnityEngine;

/// <summary>
/// Flame hazard that alternates between burning and idle for random 1 to 5 second spans.
/// </summary>
public class enemyFire : mainBihaviar
{

        public AudioSource fireSound;
        public ParticleSystem fire;


        protected float Timer;
        private float dellayTime;
        private bool isPlay;
        // Start is called before the first frame update
        void Start()
        {
            // First burst waits 2 to 5 seconds so flamethrowers don't all ignite together.
            Timer = UnityEngine.Random.Range(2f, 5f);
            fire.Stop();
        }

    // Update is called once per frame
    void Update()
        {

            // Idle until the level intro lets the flamethrower act.
            if (!getCanAct()) { return; }
            Timer -= Time.deltaTime;
            if (!isPlay && Timer <= 0)
            {
                fire.Play();
                fireSound.Play();
            isPlay = true;
            Timer = UnityEngine.Random.Range(1f, 5f);
            }
            // Runs on the frame after starting only if the new timer is already expired, which
            // Range(1,5) prevents.
            if (isPlay && Timer <= 0)
            {
                fire.Stop();
                fireSound.Stop();
                 isPlay = false;
            Timer = UnityEngine.Random.Range(1f, 5f);
            }
        }
    }
