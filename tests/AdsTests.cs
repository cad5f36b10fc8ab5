using System.Collections.Generic;
using Classes.Core;
using Classes.Core.External.Ads;
using Classes.Core.External.Ads.Impl.Ketchapp;
using Classes.Core.External.InApp;
using Classes.Core.Sound;
using Classes.Core.Utils.iPhoneXSpecific;
using Classes.Core.Utils.UI;
using Classes.Impl.Ads;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

/// <summary>The game-over ad units' intervals.</summary>
public class AdsTests
{
    // The ads and store objects as the scene holds them, after their first frame.
    static GameObject BuildAds()
    {
        var go = new GameObject("Ads", typeof(InAppController), typeof(KetchappAdsController), typeof(IPhoneXDetection),
            typeof(SoundController), typeof(GameAdsController));
        go.AddComponent<AdsController>().SquareAdShowPosition = new GameObject("Square", typeof(RectTransform)).GetComponent<RectTransform>();
        go.AddComponent<UIPreloader>().Overlay = new GameObject("Preloader");
        go.AddComponent<UIToast>().Label = new GameObject("Toast", typeof(Text)).GetComponent<Text>();
        Engine.Step();
        return go;
    }

    [Fact]
    public void GameOverUnitsKeepTheirIntervals() => Isolated.Run(nameof(IntervalsBody));

    static void IntervalsBody()
    {
        GameObject go = BuildAds();
        var ads = go.GetComponent<AdsController>();
        var ketchapp = go.GetComponent<KetchappAdsController>();
        var game = go.GetComponent<GameAdsController>();
        var shown = new List<int>();
        var interstitials = new List<string>();
        for (int n = 1; n <= 10; n++)
        {
            ads.CurrentGameOverNumber = n;
            game.TryShowSquare(); // the game-over menu opens
            if (ketchapp.IsSquareAdShowed)
                shown.Add(n);
            if (ketchapp.IsSquareAdLoading)
                ketchapp.OnSquareAdLoaded(""); // the SDK answers the fetch
            game.HideSquareIfNeeded(); // Play again
            // This build's network provider has no interstitial: the flow goes on at once.
            game.ShowInterstitialIfNeeded(GameAdsController.InterstitialShowContext.GameOver, isShown => interstitials.Add(n + ":" + isShown));
        }
        Assert.Equal(new[] { 3, 6, 9 }, shown);
        Assert.Equal(10, interstitials.Count);
        Assert.DoesNotContain(interstitials, s => s.EndsWith("True"));
    }
}
