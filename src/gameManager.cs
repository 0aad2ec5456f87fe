/*
 * Runs one level scene. It binds the score and round text, saves the level and score for the
 * menu's replay, and after an intro delay lets the player and enemies act. Each frame the player
 * starts enemysMouve, which steers each live enemy and fires its shooters. Enemy deaths call
 * goToNextLevel and player death calls lose; both load a scene after 3 seconds. Score changes go
 * through addScore into GlobalVars and PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class gameManager : MonoBehaviour
{
    private Text RoundText;
    private Text ScoreCounter;
    private Text rateText;
    private GameObject player;
    private Transform playerTransform;
    private Vector3 playerPositionNew = Vector3.zero;
    private Vector3 playerPositionLast = Vector3.zero;
    private bool complite = true;
    private GameObject[] enemys;

    private void Awake()
    {

        init();
        // Reset per level so it counts only this scene's points; scoreForGame carries over between
        // levels.
        GlobalVars.scoreByLastLevel = 0;
    }

    // Use this for initialization
    void Start()
    {
        // The menu's replay reloads this level and restores this score after a rewarded ad.
        PlayerPrefs.SetInt("lastLevel", SceneManager.GetActiveScene().buildIndex);
        PlayerPrefs.SetInt("scoreBeforeLastLevel", GlobalVars.scoreForGame);
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        // Cached for the movement passes; enemySpawn refreshes it when new enemies appear.
        enemys = GameObject.FindGameObjectsWithTag("enemy");
        // Player and enemies start frozen; after the intro delay setCanAct(true) enables them.
        StartCoroutine(SleepSec(players.Concat(enemys).ToArray(), true));
    }
    private void SetCanAct(GameObject[] gs, bool canAct)
    {
        foreach (var g in gs)
        {
            SetCanActInChildren(g, canAct);
        }
    }

    /// <summary>
    /// Recursive: sets the flag on the object's mainBihaviar, if any, then on every descendant, so
    /// shooters nested under an enemy are switched too.
    /// </summary>
    public void SetCanActInChildren(GameObject g, bool canAct)
    {

      mainBihaviar e =  g.GetComponent<mainBihaviar>();
        if (e != null) { e.setCanAct(canAct); }
        foreach (Transform item in g.transform)
        {
            SetCanActInChildren(item.gameObject, canAct);
        }


    }


    public void goToNextLevel()
    {
        StartCoroutine(nextLevel());

    }
    /// <summary>
    /// Timing: 3 real seconds with the round label showing, a 0.5 second fade, then 1 more second
    /// before acting is allowed; realtime waits ignore timeScale.
    /// </summary>
    private IEnumerator SleepSec(GameObject[] gs, bool canAct)
    {
        yield return new WaitForSecondsRealtime(3);
        RoundText.CrossFadeAlpha(0, 0.5f,false);
        yield return new WaitForSecondsRealtime(1);
        SetCanAct(gs, canAct);
        
    }

    public void lose()
    {
        StartCoroutine(toMenu());
    }
    IEnumerator toMenu()
    {
        yield return new WaitForSecondsRealtime(3);

        SceneManager.LoadScene("menu");
    }

    IEnumerator nextLevel()
    {

        yield return new WaitForSecondsRealtime(3);
        // Build index 20 is the last level: the score is saved and the menu loads after a further
        // 3 seconds, 6 in total.
        if (SceneManager.GetActiveScene().buildIndex == 20)
        {
            PlayerPrefs.SetInt("scoreBeforeLastLevel", GlobalVars.scoreForGame);
            StartCoroutine(toMenu());
        }
        else
        {
            // Scene names follow build order, so from build index 5 this loads Level6.
            SceneManager.LoadScene("Level" + (SceneManager.GetActiveScene().buildIndex+1));
        }
    }

    /// <summary>
    /// Copies are enabled at once, skipping the intro delay, and the list is refreshed so the next
    /// movement pass includes them.
    /// </summary>
    public void enemySpawn(GameObject enemySmall, Vector3 position, Quaternion rot)
    {
        SetCanActInChildren(Instantiate(enemySmall, position, rot), true);
        SetCanActInChildren(Instantiate(enemySmall, position, rot), true);
        SetCanActInChildren(Instantiate(enemySmall, position, rot), true);
        enemys = GameObject.FindGameObjectsWithTag("enemy");
    }

    public void addScore(int score)
    {
        GlobalVars.scoreForGame += score;
        ScoreCounter.text = GlobalVars.scoreForGame.ToString();
        // A new best is written to PlayerPrefs immediately, so it persists even if the game is
        // quit mid-level.
        if (GlobalVars.bestScoreCount < GlobalVars.scoreForGame)
        {
            GlobalVars.bestScoreCount = GlobalVars.scoreForGame;
            PlayerPrefs.SetInt("bestScoreCount", GlobalVars.bestScoreCount);
        }
        GlobalVars.scoreByLastLevel += score;
    }
    private void init()
    {
        ScoreCounter = GameObject.Find("ScoreCount").GetComponent<Text>();
        ScoreCounter.text = GlobalVars.scoreForGame.ToString();
        RoundText = GameObject.Find("rateRound").GetComponent<Text>();
        string round = SceneManager.GetActiveScene().buildIndex.ToString();
        RoundText.text = Translation.getVal(Translation.ROUND)+" " + round;
        rateText = GameObject.Find("rateText").GetComponent<Text>();
        playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
    }

    /// <summary>
    /// Returns the origin once the player object has been destroyed.
    /// </summary>
    public Vector3 getPlayerPosition()
    {
        
        if (playerTransform != null)
        {
            return playerTransform.position;
        }
        return Vector3.zero;
    }
    /// <summary>
    /// The complite flag stops overlapping passes since the player starts this every frame; it
    /// stays false until the running pass has ended.
    /// </summary>
    public IEnumerator enemysMouve()
    {
        
        if (complite)
        {
            complite = false;

            playerPositionNew = getPlayerPosition();
            int i = 0;
            while (i < enemys.Length)
            {
                // Equals(null) uses Unity's object comparison, so enemies destroyed since the list
                // was built are skipped.
                if (!enemys[i].Equals(null))
                {
                    StartCoroutine(enemyMouve(enemys[i].GetComponent<enemy>(), playerPositionNew));
                    // Yields only after a live enemy, so one enemy is handled per frame and a pass
                    // over N live enemies spans about N frames.
                    yield return null;
                }
                i++;
            }

            complite = true;
        }
    }
    private IEnumerator enemyMouve(enemy enemy, Vector3 playerPosition)
    {
        
        Transform enemyTransform = enemy.transform;
        // Turns only part of the way toward the player per call, scaled by frame time and
        // rotationSpeed.
        enemyTransform.rotation = Quaternion.Slerp(enemyTransform.rotation, Quaternion.LookRotation(playerPosition - enemyTransform.position), Time.deltaTime * enemy.rotationSpeed);
        // Keeps a distance of about 3 units: farther away it accelerates forward, closer it backs
        // away.
        if ((playerPosition - enemyTransform.position).magnitude > 3)
        {
            enemyTransform.GetComponent<Rigidbody>().AddForce(enemyTransform.forward * enemy.mouveSpead, ForceMode.Acceleration);
        }
        else
        {
            enemyTransform.GetComponent<Rigidbody>().AddForce(-enemyTransform.forward * enemy.mouveSpead, ForceMode.Acceleration);
        }
        // Each move also starts a volley, which is what advances the shooters' timers.
        StartCoroutine(enemy.shoot());
        yield return null;
    }

}
