/*
 * Adds to the coin, gem and heart counts kept as PlayerPrefs ints; an unset count reads 0, so the
 * first add stores the number.
 */
using UnityEngine;

public static class GameConstan
{
    public static void AddCoin(int number)
    {
        PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin") + number);
    }

    public static void AddGem(int number)
    {
        PlayerPrefs.SetInt("Gem", PlayerPrefs.GetInt("Gem") + number);
    }

    public static void AddHeart(int number)
    {
        PlayerPrefs.SetInt("Heart", GetHeart() + number);
    }

    public static int GetHeart()
    {
        return PlayerPrefs.GetInt("Heart");
    }
}
