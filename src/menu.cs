/*
 * Drives the main menu. On Awake it loads the saved best score and fills the labels in the system
 * language. New Game resets the running score and loads Level1. Replay shows a rewarded ad and,
 * only when it is watched to the end, restores the score saved when the last level began and
 * reloads that level. The replay button stays disabled until a level has been saved and an ad is
 * ready.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class menu : MonoBehaviour
{
    private Button ReplayButton;
    private Button ButtonPlay;
    private Button ButtonExit;
    private Text BestResultText;
    private Text BestResultCout;

    private void Awake()
    {
        init();
    }
    // Start is called before the first frame update
    void Start()
    {
        // A missing lastLevel key reads as 0, which keeps replay disabled before any level has
        // been played.
        if (PlayerPrefs.GetInt("lastLevel") < 1 || !Advertisement.IsReady("rewardedVideo"))
        {
            ReplayButton.interactable = false;
        }
    }

    void Update()
    {
        // Re-enables once the ad loads, with a saved level as Start's check asks.
        if (!ReplayButton.interactable && PlayerPrefs.GetInt("lastLevel") >= 1 && Advertisement.IsReady("rewardedVideo"))
        {
            ReplayButton.interactable = true;
        }
    }

    public void onPlayNewGame()
    {
        GlobalVars.scoreForGame = 0;
        SceneManager.LoadScene("Level1");
    }
    public void onReplay()
    {
        // Pressing replay while no ad is ready does nothing.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo",options);
            
        }
            
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // Restores the score from when the saved level began, dropping points earned
                // during that level.
                GlobalVars.scoreForGame = PlayerPrefs.GetInt("scoreBeforeLastLevel");
                // With lastLevel 7 this loads Level7.
                SceneManager.LoadScene("Level"+PlayerPrefs.GetInt("lastLevel"));
                break;
            // Skipped or failed ads give no reward and leave the menu as it is.
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }

    public void onExit()
    {
        Application.Quit();
    }

    private void init()
    {
        // Loaded here so addScore in the levels compares against the saved best.
        GlobalVars.bestScoreCount = PlayerPrefs.GetInt("bestScoreCount");
        BestResultCout = GameObject.Find("BestResultCout").GetComponent<Text>();
        BestResultCout.text = GlobalVars.bestScoreCount.ToString();
        BestResultText = GameObject.Find("BestResultText").GetComponent<Text>();
        BestResultText.text = Translation.getVal(Translation.BEST_RESULT);
        ReplayButton = GameObject.Find("ButtonReplay").GetComponent<Button>();
        ReplayButton.GetComponentInChildren<Text>().text = Translation.getVal(Translation.REPLAY);
        ButtonPlay = GameObject.Find("ButtonPlay").GetComponent<Button>();
        ButtonPlay.GetComponentInChildren<Text>().text = Translation.getVal(Translation.NEW_GAME);
        ButtonExit = GameObject.Find("ButtonExit").GetComponent<Button>();
        ButtonExit.GetComponentInChildren<Text>().text = Translation.getVal(Translation.EXIT);
    }
}
