// Stand-in for the Ketchapp promotion ad service on Android: it prints that the promo was shown.
using UnityEngine;

public static class KetchappPromotionAndroid
{
    public static void Show()
    {
        Debug.Log("[ads] Ketchapp promo shown");
    }
}
