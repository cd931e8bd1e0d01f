using UnityEngine;

// The player's name and record, kept in PlayerPrefs.
public static class SaveInfo
{
    const string PLAYER_NAME_KEY = "PlayerName";
    const string WIN_COUNT_KEY = "WinCount";
    const string LOSE_COUNT_KEY = "LoseCount";

    public static void saveWinCount(int winCount)
    {
        PlayerPrefs.SetInt(WIN_COUNT_KEY, winCount);
        PlayerPrefs.Save();
    }

    public static void saveLoseCount(int loseCount)
    {
        PlayerPrefs.SetInt(LOSE_COUNT_KEY, loseCount);
        PlayerPrefs.Save();
    }

    public static int getSavedWinCount()
    {
        return PlayerPrefs.GetInt(WIN_COUNT_KEY, 0);
    }

    public static int getSavedLoseCount()
    {
        return PlayerPrefs.GetInt(LOSE_COUNT_KEY, 0);
    }

    // There is no name screen: a generated name is saved the first time.
    public static string getSavedPlayerName()
    {
        if (!PlayerPrefs.HasKey(PLAYER_NAME_KEY))
        {
            PlayerPrefs.SetString(PLAYER_NAME_KEY, "PLAYER" + Random.Range(1000, 10000));
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString(PLAYER_NAME_KEY);
    }
}
