using System.Linq;
using UnityEngine;

public static class GameSetting
{
    // The prices shown before the store answers; nothing fills them, so they start empty.
    public static string IAP_Currency = "";
    public static string[] localPriceArray = Enumerable.Repeat("", 11).ToArray();

    public static int Num_Levels = 1;

    public static int Round_Pan_Num;
    public static int Square_Pan_Num;
    public static int Dish_Bugger_Num;
    public static int Dish_Hotdog_Num;

    public static void showNoInternetPopup()
    {
        GameObject popup = (GameObject)Object.Instantiate(Resources.Load("NoInternet"));
        popup.transform.localPosition = Vector3.zero;
        popup.transform.localScale = Vector3.one;
    }
}
