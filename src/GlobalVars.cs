/*
 * Static score counters kept across scene loads by the game manager, player and menu.
 */
using UnityEngine;

public class GlobalVars : MonoBehaviour
{
    public static int lastLevel = 0;
    
    public static int scoreByLastLevel;
    public static int scoreForGame;
    public static int bestScoreCount;

}
