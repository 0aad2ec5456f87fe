/*
 * Controls the player. Dragging aims it and sets the launch force on the aim slider from the
 * pointer distance, and releasing applies that force as an impulse. Every frame it asks the game
 * manager to move the enemies. Ramming an enemy damages it by the collision strength and scores
 * that amount times a combo rate shown in UiRate. Taking damage lowers health and score and resets
 * the rate to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class player : mainBihaviar
    {
        public AudioSource collisionEnemy;
        public AudioSource destroySound;
        public AudioSource powerUpSound;
    public Camera cam; // Reference to the player's camera
    public Text ScoreCounter;
        public Text UiRate;
        private float lastDamageTime;
        public Slider m_AimSlider;
        public Slider m_HealsSlider;
        public float m_MinLaunchForce;
        public float m_MaxLaunchForce;
        public float m_MaxChargeTime = 0.75f;
        public float m_ChargeSpeed;
        private bool m_Fired;
        public ParticleSystem destroy;
        private gameManager gm;

        private void Start()
        {
        gm = GameObject.Find("gameManager").GetComponent<gameManager>();
    }


    private  void OnMouseDown()
    {
        if (!getCanAct()) { return; }
        // Starts each aim at the minimum force.
        m_AimSlider.value = m_MinLaunchForce;
    }
    void Update()
    {
        if (!getCanAct()) { return; }
        // Starting this every frame is harmless: enemysMouve does nothing while a pass is still
        // running.
        StartCoroutine(gm.enemysMouve());
    }

    private void OnMouseDrag()
        {

        if (!getCanAct()) { return; }
            Vector3 worldMousePosition = Input.mousePosition;
        worldMousePosition.z = transform.position.z;
        Vector3 worldPos = cam.ScreenToWorldPoint(worldMousePosition);

        transform.LookAt(worldPos);
        // Keeps only the yaw and adds 270 degrees, so transform.right, the push direction in
        // OnMouseUp, faces the pointer horizontally.
        transform.eulerAngles = new Vector3(0,transform.eulerAngles.y+90+180,0);

        Vector3 vector = new Vector3(worldPos.x, 0f, worldPos.z) -
                                       new Vector3(transform.position.x, 0f, transform.position.z);
         // Force is the flat xz distance to the pointer times m_ChargeSpeed: 3 units at charge
         // speed 5 gives 15, clamped by the slider's range.
         m_AimSlider.value =  Mathf.Abs( vector.magnitude* m_ChargeSpeed);
    }

    private void OnMouseUp()
    {
        if (!getCanAct()) { return; }
        // Launches along transform.right with the aimed force, then clears the slider for the next
        // aim.
        GetComponent<Rigidbody>().AddForce(transform.right * m_AimSlider.value, ForceMode.Impulse);
        m_AimSlider.value = 0f;
    }

    public void setDamage(int damage)
    {
        // A hit equal to the remaining health also kills, and the game manager returns to the menu
        // after its delay.
        if (m_HealsSlider.value <= damage)
        {
            destroySound.Play();
            destroy.Play();
            destroy.transform.SetParent(null);
            gm.lose();

            Destroy(gameObject);
        }

        m_HealsSlider.value -= damage;
        // Each point of damage also costs one point of score.
        gm.addScore((damage * -1));
        // Any hit taken resets the combo rate to 1.
        UiRate.text = 1.ToString();
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "enemy")
        {
            collisionEnemy.Play();
            // Impulse over the fixed step is the contact force, scaled down by 100: an impulse of
            // 4 at a 0.02 step gives 2.
            Vector3 speed = collision.impulse / Time.fixedDeltaTime / 100;
            enemy enemy = collision.gameObject.GetComponent<enemy>();
            bossEnemy boss = collision.gameObject.GetComponent<bossEnemy>();
            // Bosses take damage through setDamageBoss, which splits them on death.
            if (boss != null)
            {
                boss.setDamageBoss(Mathf.RoundToInt(speed.magnitude));
            }
            else
            {
                enemy.setDamage(Mathf.RoundToInt(speed.magnitude));
            }
            // A hit within 5 seconds of the last raises the rate by one, up to 10; either way the
            // timer restarts from this hit.
            if (Mathf.Abs( Time.time) - Mathf.Abs(lastDamageTime) <= 5 && int.Parse(UiRate.text) < 10)
            {
                UiRate.text = (int.Parse(UiRate.text) + 1).ToString();
                lastDamageTime = Time.time;
            }else
            {
                lastDamageTime = Time.time;
            }
            // Scores damage times the current rate: 3 damage at rate 4 scores 12.
            gm.addScore(Mathf.RoundToInt(speed.magnitude)*int.Parse(UiRate.text));
        }

    }
    private void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.tag == "healsUp")
        {
            powerUpSound.Play();
            // Health pickups add 50, kept within the slider's maximum.
            m_HealsSlider.value += 50;
            Destroy(collision.gameObject);
        }
    }
}
