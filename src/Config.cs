/*
 * Static settings shared across the game: store and promotion link strings, zoom, inventory and
 * tooltip timings, a base UI scale, other tuning values and hint point amounts.
 */
using UnityEngine;

public class Config
{
    //production links

    public static string RATE_ME_GOOGLE_PLAY = "https://play.google.com/store/apps/details?id=com.example.puzzlegame";
    public static string RATE_ME_IOS = "https://itunes.apple.com/app/id0000000000";
    public static string RATE_ME_URL = "www.google.com";

    public static string PROMO_GOOGLE_PLAY = "https://play.google.com/store/apps/details?id=com.example.promogame&referrer=utm_source%3DExampleStudio%26utm_medium%3Dcrosspromotion%26utm_campaign%3DExampleStudio";
    public static string PROMO_IOS = "https://itunes.apple.com/app/promo-game/id0000000001";
    public static string PROMO_URL = "www.google.com";

    public static float viewZoomTime = 0.6f;
    public static float viewZoomOutTime = 0.6f;
    public static float minZoomTime = 0.6f;
    public static float inventoryItemCollectTime = 0.4f;
    public static float inventoryItemReturnTime = 0.8f;

    public static float baseUIScale = 0.527f;

    public static float chapterOutroStayTime = 10;
    public static float TOOLTIP_STAY = 2f;
    public static float FULL_HD = 1.775f;

    //hint points
    public static int hintPointsPerRewardedVideo = 1;
    public static int hintPointsForPuzzleSkip = 5;
    public static int hintPointsForShowHint = 1;

    /// <summary>
    /// After Init, RATE_ME_URL holds the Google Play rate link, because the second assignment
    /// replaces the first.
    /// </summary>
    public static void Init()
    {
        RATE_ME_URL = RATE_ME_IOS;
        RATE_ME_URL = RATE_ME_GOOGLE_PLAY;        
    }
}
