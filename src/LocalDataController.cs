/*
 * Reads the stored username and won and lost counts from PlayerPrefs, which give empty text or
 * zero when unset.
 */
using UnityEngine;

public static class LocalDataController {

    public static string GetUsername() {
        return PlayerPrefs.GetString("Username");
    }

    public static int GetGamesWon() {
        return PlayerPrefs.GetInt("GamesWon");
    }

    public static int GetGamesLost() {
        return PlayerPrefs.GetInt("GamesLost");
    }
}
