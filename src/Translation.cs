/*
 * Returns UI strings in English, Russian or Chinese. The language is picked once from the system
 * language and cached in LANG; the public int constants index the string columns.
 */
using UnityEngine;

public class Translation : MonoBehaviour
{


    public static int NEW_GAME = 0;
    public static int REPLAY = 1;
    public static int EXIT = 2;
    public static int BEST_RESULT = 3;
    public static int ROUND = 4;
    /// <summary>
    /// Rows are languages (0 English, 1 Russian, 2 Chinese) and columns follow the key constants,
    /// so getVal(ROUND) on a Russian system reads row 1, column 4.
    /// </summary>
    private static string[,] translaters = { 
        { "New Game", "Replay", "Exit", "Best Result:", "Round" },
        { "Новая игра", "Продолжить", "Выход", "Лучший Результат:", "Раунд" }, 
        { "新游戏", "继续", "退出", "最好的结果:", "回合" } };
    /// <summary>
    /// -1 means not yet detected; getLang fills it on first use and reuses it afterwards.
    /// </summary>
    private static int LANG = -1;
    public static string getVal(int key)
    {
        return translaters[getLang(), key];
    }

    private static int getLang()
    {
        if (LANG != -1)
        {
            return LANG;
        }
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
                LANG = 1;
                break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                LANG = 2;
                break;
            // Every other system language falls back to the English row.
            default:
                LANG = 0;
                break;

        }
        return LANG;
    }
}
