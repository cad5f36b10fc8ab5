/*
 * Drives the meta features (missions, currency, shop, settings, scores, sharing, ads, effects,
 * loading and scene utilities) in two ways. Some facts call Isolated.Start with a command script
 * and flags and match the returned log with InOrder; in that log each command is echoed after '> '
 * and its effects show as bracketed lines. InSaveFolder lends a save folder that several starts
 * share, so a later start sees what an earlier one saved. Other facts hand a static body to
 * Isolated.Run, which builds the scene in code and reads controllers directly. HeldLoading lets a
 * body decide when a loading component reports completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes.Core.Effects;
using Classes.Core.External.Ads;
using Classes.Core.Storage;
using Classes.Impl.Levels;
using Classes.Impl.Levels.UI;
using Classes.Impl.Levels.UpsideDown;
using Classes.Impl.Loading;
using Classes.Impl.Missions;
using Classes.Impl.Overlay.Windows.Shop;
using Classes.Impl.Utils;
using Classes.Impl.VirtualCurrency;
using Example;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;
using static JobScene;

/// <summary>A loading component the test finishes by hand (J34).</summary>
public class HeldLoading : LoadingComponent
{
    /// <summary>
    /// Exposes the protected completion call so LoadingBody can finish each component by hand.
    /// </summary>
    public void Finish() => OnLoadingFinished();
}

/// <summary>Jobs J25-J36 (meta) through the start's scene.</summary>
public class MetaJobTests
{
    /// <summary>
    /// Looks up the live instance of an effect type, so a body can start it and read its state.
    /// </summary>
    static T Effect<T>() where T : GameEffect => GameEffectsBase.GetEffectInstanceInInstance<T>();

    [Fact]
    public void J25_MissionPanelShowsAndFinishingRanksUpAndPays() => Isolated.Run(nameof(MissionBody));

    static void MissionBody()
    {
        Commands commands = Build(1); // level 2 starts the first mission
        // Level 2 gives out the first mission, but its panel text is not up at 3.6 s; 0.6 s later
        // the header shows rank 1.
        Assert.DoesNotContain("RANK", commands.Play("wait 3.6\nscreen"));
        InOrder(commands.Play("wait 0.6\nscreen"), "[screen] Active/Header: RANK 1", "[screen] Active/Info: USE 2 TUBES");
        Assert.Contains("[screen] Root/Completed: MISSION COMPLETED", commands.Play("fluid TntTube 10\nwait 2\nfluid EndTube 33\nwait 0.5\nscreen"));
        MissionsController missions = MissionsController.Instance;
        Assert.Equal(1, missions.CurrentRank);
        // For this sum to match, the completed level and the finished mission must each pay once
        // into a wallet that held nothing before.
        Assert.Equal(LevelsController.Instance.LevelCompletedReward + missions.MissionCompletedReward, VirtualCurrencyController.Instance.Amount);
        commands.Play("wait 0.6\nclick OnNextLevelClick\nwait 0.5");
        Assert.False(UIMissionPanel.Instance.Root.gameObject.activeSelf);
    }

    [Fact]
    public void J26_GemsOutliveARestartTheLabelFollowsAndBuyingTakesThePrice() => InSaveFolder(0, save =>
    {
        // In the first start, the gem and the completed level bring the count to 11, which is
        // saved.
        Assert.Contains("[screen] Popup/Gems: 11", Isolated.Start("wait 4\nfluid Gem 5\nwait 1\nfluid EndTube 30\nwait 1.5\nscreen", "--save", save));
        string output = Isolated.Start("wait 5.5\nfluid EndTube 33\nwait 1.5\nscreen\nclick OnCustomizeClick\nclick LIMEView.OnClick\nscreen", "--save", save);
        // The second start opens on the same save. Another completed level takes 11 to 21, and
        // buying LIME at its price of 20 leaves 1. The trailing newlines keep "1" from matching
        // the start of a longer number.
        InOrder(output, "[event] VirtualCurrencyAmountChanged 21", "[screen] Popup/Gems: 21", "> click LIMEView.OnClick",
                "[event] VirtualCurrencyAmountChanged 1\n", "[event] CustomizationItemApplied FluidLIME", "[screen] Popup/Gems: 1\n");
    });

    [Fact]
    public void J27_ShopListsFluidTiersAndMusicsAndAppliesTheChoice()
    {
        string output = Isolated.Start("wait 3\nclick OnMenuClick\nclick OnCustomizeClick\nwait 1\nscreen\nclick WATERView.OnClick\nclick OnMusicsTabClick\nwait 1\nscreen\n" +
                                       "click CALMView.OnClick\nclick Close\nclick Hide\nclick OnRestartClick\nwait 2");
        // The shop lists fluids by tier (common, rare, then epic) with owned and locked states;
        // picking the music CALM both applies it and plays it on the music channel.
        InOrder(output, "[screen] Shop/Title: CUSTOMIZE", "[screen] Content/CommonLabel: COMMON", "[screen] WATERView/State: OWNED", "[screen] LIMEView/Price: 20",
                "[screen] LIMEView/State: LOCKED", "[screen] Content/RareLabel: RARE", "[screen] RUBYView/Name: RUBY", "[screen] Content/EpicLabel: EPIC",
                "[screen] GOLDView/Name: GOLD", "[event] CustomizationItemApplied FluidWATER", "[screen] CALMView/State: OWNED",
                "[screen] DRIVEView/State: LOCKED", "[event] CustomizationItemApplied MusicCALM", "[audio] Play MusicCALM on Music");
        Isolated.Run(nameof(ShopPopInBody));
    }

    // Tabs switched away and back during the pop-in: the items grow back to full size.
    static void ShopPopInBody()
    {
        Build().Play("wait 3\nclick OnMenuClick\nclick OnCustomizeClick\nwait 0.3\nclick OnMusicsTabClick\nclick OnFluidTabClick\nwait 1");
        Transform items = UnityEngine.Object.FindObjectOfType<OverlayShopWindow>().FluidTabShowRoot.transform;
        // Each child is checked, since any item left mid-tween would show a scale below 1.
        for (int i = 0; i < items.childCount; i++)
            Assert.Equal(1f, items.GetChild(i).localScale.x);
    }

    [Fact]
    public void J28_HapticsAndSoundSettingsAreSavedAndApplied() => InSaveFolder(0, save =>
    {
        const string settings = "wait 0.5\nclick OnMenuClick\nclick OnSettingsClick\nscreen\n";
        // Turning sound off pauses the audio listener, and both buttons change their labels from
        // ON to OFF.
        InOrder(Isolated.Start(settings + "click OnHapticsClick\nclick OnSoundClick\nscreen", "--save", save),
                "HapticsButton: HAPTICS: ON", "SoundButton: SOUND: ON", "RestorePurchasesButton: RESTORE PURCHASES",
                "> click OnSoundClick", "[audio] Listener paused", "HapticsButton: HAPTICS: OFF", "SoundButton: SOUND: OFF");
        string restarted = Isolated.Start(settings, "--save", save);
        // On a restart with the same save, the stored sound setting is applied before anything
        // else prints, so the log opens with the pause.
        Assert.StartsWith("[audio] Listener paused", restarted);
        InOrder(restarted, "HapticsButton: HAPTICS: OFF", "SoundButton: SOUND: OFF");
    });

    [Fact]
    public void J29_BestScoreIsSavedAndShownBesideTheCurrentOne() => InSaveFolder(0, save =>
    {
        const string score = "wait 4\nfluid GateTube 10\nwait 0.1\nscreen\n";
        // Filling GateTube scores 1 with a +1 context; pressing play after the run reports that
        // score to the BestScore leaderboard.
        InOrder(Isolated.Start(score + "wait 10\nclick OnPlayClick\nwait 0.5", "--save", save),
                "[screen] ScoreTab/Score: SCORE: 1", "[screen] ScoreTab/ScoreContext: +1", "> click OnPlayClick", "[leaderboard] score 1 to BestScore");
        // In the second start, 1.4 s after the score, the context label has switched to the saved
        // best.
        InOrder(Isolated.Start(score + "wait 1.4\nscreen", "--save", save), "[screen] ScoreTab/Score: SCORE: 1", "> wait 1.4", "[screen] ScoreTab/ScoreContext: BEST: 1");
        Isolated.Run(typeof(MetaJobTests), nameof(InfoTabsBody));
    });

    // A tab chosen while the switching loop fades a tab out stays.
    static void InfoTabsBody()
    {
        Build().Play("wait 4");
        UILevelInfoPanel panel = UILevelInfoPanel.Instance;
        // Starts the animated loop that alternates both tabs, then runs just past one switch
        // interval so that a fade is under way when the single tab is asked for.
        panel.Show(UILevelInfoPanel.InfoPanelBehavior.ShowBothAnimated);
        Engine.Run(panel.TabsSwitchInterval + 0.1f);
        panel.Show(UILevelInfoPanel.InfoPanelBehavior.ShowCurrentLevelInfo);
        Engine.Run(3f);
        // Three seconds on, the loop has not switched the chosen tab away.
        Assert.Equal(UILevelInfoPanel.InfoPanelTab.LevelInfo, panel.CurrentTab);
    }

    [Fact]
    public void J30_ShareRateAndLeaderboardReachTheirStandIns()
    {
        string output = Isolated.Start("wait 4.5\nfluid EndTube 30\nwait 1.5\nclick UILevelCompletedPopup.OnShareClick\nclick OnNextLevelClick\nwait 1\n" +
                                       "click OnMenuClick\nclick UILevelMenuPopup.OnShareClick\nclick OnRateClick\nclick OnLeaderboardClick");
        // The completion popup shares level 1, and the menu shares level 2 after moving on; the
        // rate and leaderboard buttons each print their line.
        InOrder(output, "[share] screenshot: I reached level 1! Can you beat it?", "> click OnMenuClick", "[share] screenshot: I reached level 2! Can you beat it?",
                "[url] https://example.com/rate", "[leaderboard] shown");
    }

    [Fact]
    public void J31_UnpaidPurchaseToastsAndAnOwnedNoAdsRemovesTheAds()
    {
        string output = Isolated.Start("wait 1\nclick OnMenuClick\nclick OnRemoveAdsClick\nwait 0.3\nscreen\nwait 2\nscreen");
        // Without a paid purchase, the button keeps its label and a failure toast appears.
        InOrder(output, "> click OnRemoveAdsClick", "[screen] Menu/RemoveAdsButton: REMOVE ADS", "[screen] Toast/Label: Purchase failed",
                "> wait 2", "[screen] Menu/RemoveAdsButton: REMOVE ADS");
        Assert.DoesNotContain("PLEASE WAIT", output); // the preloader is hidden again
        Assert.DoesNotContain("Purchase failed", output.Substring(output.LastIndexOf("> wait 2"))); // the toast goes after a while
        Isolated.Run(nameof(OwnedNoAdsBody));
    }

    static void OwnedNoAdsBody()
    {
        Commands commands = Build();
        // Marking the product as owned before the menu opens is enough to remove ads: no ad lines
        // are printed, the remove-ads button is gone and the banner panel stays off.
        EasyMobile.InAppPurchasing.SetProductOwnedByTest("NoAds");
        string output = commands.Play("wait 1\nclick OnMenuClick\nwait 0.5\nscreen");
        Assert.DoesNotContain("[ads]", output);
        Assert.Contains("[screen] Menu/PlayButton: PLAY", output);
        Assert.DoesNotContain("REMOVE ADS", output);
        Assert.True(EasyMobile.Advertising.IsAdRemoved());
        Assert.False(AdsController.Instance.UIIPhoneXBannerPanel.activeSelf);
    }

    [Fact]
    public void J32_GameOversGoOnAtOnceTheSquareFollowsTheSdkAndThePromoShowsOncePerRun() => Isolated.Run(nameof(AdsFlowBody));

    static void AdsFlowBody()
    {
        Commands commands = Build();
        // Records the failure and loading events in the order they fire.
        List<string> heard = Listen(LevelsController.LevelFailedEN, LevelsController.LevelLoadingStartedEN);
        // Waiting 14 s lets the first level run to game over; the click line feeds the ad-loaded
        // callback by hand before play is pressed.
        string output = commands.Play("wait 14\nclick KetchappAdsController.OnSquareAdLoaded ok\nclick OnPlayClick");
        Assert.Equal(new[] { "LevelFailed", "LevelLoadingStarted" }, heard); // no interstitial to wait for
        output += commands.Play("wait 12.5\nclick OnPlayClick\nwait 12.5\nclick OnPlayClick");
        // The square is requested at game over 1, loaded by the SDK's callback and shown at game over 3.
        InOrder(output, "[ads] square requested", "> click KetchappAdsController", "[ads] square loaded", "> wait 12.5", "> wait 12.5",
                "[ads] square shown", "> click OnPlayClick", "[ads] square hidden");
        // Across all runs, the promo line appears exactly once in the whole log.
        Assert.Single(output.Split('\n'), line => line.Contains("promo shown"));
    }

    [Fact]
    public void J33_EffectsTweenShakeVibrateBlinkAndGlitchFlipsTheCamera() => Isolated.Run(nameof(EffectsBody));

    static void EffectsBody()
    {
        Commands commands = Build();
        commands.Play("wait 3");
        FishEyeEffect fishEye = Effect<FishEyeEffect>();
        fishEye.StartEffect(new FishEyeEffect.FishEyeInfo(1f, 0.2f, 0.3f, 0.5f));
        commands.Play("wait 0.4");
        // At 0.4 s the effect is active with its displacement at the full 1; at 1.1 s it has ended
        // and reset to zero.
        Assert.Equal((true, true, 1f), (fishEye.IsActive, fishEye.Renderer.enabled, fishEye.Renderer.Displacement));
        commands.Play("wait 0.7");
        Assert.Equal((false, 0f), (fishEye.IsActive, fishEye.Renderer.Displacement));

        ShakeEffect shake = Effect<ShakeEffect>();
        Transform camera = Camera.main.transform;
        float x = camera.position.x;
        shake.Shake(new ShakeEffect.ShakeInfo(new Vector3(0.5f, 0.5f, 0f), 0.5f));
        commands.Play("wait 0.2");
        // While shaking, the camera is off its starting x; once the shake ends it is back on that
        // x within three decimals.
        Assert.True(shake.IsShaking && camera.position.x != x);
        commands.Play("wait 0.4");
        Assert.False(shake.IsShaking);
        Assert.Equal(x, camera.position.x, 3);

        TapticEffect taptic = Effect<TapticEffect>();
        // Printed captures what the call writes; with haptics switched off, the same call writes
        // nothing.
        Assert.Equal("[haptics] vibrate\n", Printed(() => taptic.TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy, true)));
        taptic.SwitchEnabled();
        Assert.Equal("", Printed(() => taptic.TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy, true)));

        BlinkEffect blink = Effect<BlinkEffect>();
        blink.Play(new BlinkEffect.BlinkInfo { Color = new Color(1f, 1f, 1f, 0.5f) });
        commands.Play("wait 0.1");
        // Shortly after the start, the alpha has dropped below the given 0.5; by 0.5 s the image
        // is switched off.
        Assert.InRange(blink.Image.color.a, 0.1f, 0.4f);
        commands.Play("wait 0.4");
        Assert.False(blink.Image.gameObject.activeSelf);

        var calls = new List<string>();
        var glitch = UpsideDownGlitchEffect.Instance;
        glitch.StartGlitchEffectWithCameraFlipping(() => calls.Add("flipped"), () => calls.Add("done"));
        glitch.StartGlitchEffectWithCameraFlipping(() => calls.Add("again"), () => calls.Add("skipped")); // one glitch at a time
        Assert.True(glitch.Shader.enabled);
        commands.Play("wait 0.25");
        Assert.True(Camera.main.orthographicSize > 0f);
        commands.Play("wait 0.1");
        // The second call ran its completion at once and never flips; the first call flips the
        // camera between 0.25 s and 0.35 s.
        Assert.Equal(new[] { "skipped", "flipped" }, calls);
        Assert.True(Camera.main.orthographicSize < 0f);
        commands.Play("wait 0.3");
        // Its completion follows by 0.65 s, after which the shader is off again.
        Assert.Equal(new[] { "skipped", "flipped", "done" }, calls);
        Assert.False(glitch.Shader.enabled);
    }

    [Fact]
    public void J34_TheFirstLevelWaitsForEveryLoadingComponentAndTheGifShowsAtOnce() => Isolated.Run(nameof(LoadingBody));

    static void LoadingBody()
    {
        Commands commands = Build();
        HeldLoading first = new GameObject("First").AddComponent<HeldLoading>(), second = new GameObject("Second").AddComponent<HeldLoading>();
        VideoPlayerWithLoadingUI gif = UnityEngine.Object.FindObjectOfType<VideoPlayerWithLoadingUI>();
        // Straight after the build, the GIF renderer root is fully shown and the loading root
        // hidden, with only the GIF player enabled.
        Assert.Equal((true, 1f, false), (gif.VideoRendererRoot.gameObject.activeSelf, gif.VideoRendererRoot.alpha, gif.LoadingRoot.gameObject.activeSelf));
        Assert.True(gif.GifPlayer.enabled && !gif.VideoPlayer.enabled);

        commands.Play("wait 1");
        Assert.True(first.IsLoadingStarted && second.IsLoadingStarted);
        first.Finish();
        commands.Play("wait 1");
        // One finished component is not enough: a second later, no level exists yet.
        Assert.Null(LevelsController.Instance.CurrentLevel);
        second.Finish();
        commands.Play("wait 0.1");
        // The first level loads only once every held component has finished.
        Assert.NotNull(LevelsController.Instance.CurrentLevel);
    }

    [Fact]
    public void J35_SceneUtilitiesSizeTheCameraCountDaysAndShowTheGyroscope() => Isolated.Run(nameof(SceneUtilitiesBody));

    static void SceneUtilitiesBody()
    {
        Commands commands = Build();
        CameraFixedWidth fixedWidth = Camera.main.GetComponent<CameraFixedWidth>();
        Assert.Equal(3f / (1080f / 1920f), Camera.main.orthographicSize, 3); // half of 6 units across, over the aspect
        fixedWidth.Right.localPosition = new Vector3(4.5f, 0f, 0f);
        fixedWidth.UpdateOrthographicSize();
        // Here 3.75 is half of a 7.5-unit span, divided by the 1080 by 1920 aspect, after the
        // right edge moved out to 4.5.
        Assert.Equal(3.75f / (1080f / 1920f), Camera.main.orthographicSize, 3);

        Text gyroscope = UnityEngine.Object.FindObjectOfType<UIGyroscopeOutputLabel>().Text;
        commands.Play("wait 0.1");
        Assert.StartsWith("att: ", gyroscope.text);
        Engine.GyroscopeSupported = false;
        commands.Play("wait 0.1");
        // With the gyroscope reported as unsupported, the label changes to a fixed text within 0.1
        // s.
        Assert.Equal("Gyroscope Disabled", gyroscope.text);

        Assert.Equal(1, DaysPlayedCounter.Instance.DaysPlayed);
        // Backdating the previous launch by three days makes the next counter add a day; a third
        // counter on the same day adds nothing.
        GameDatabaseController.Database.SetDate("RetentionsUtils.PrevLaunchDate", DateTime.Now.AddDays(-3));
        new GameObject("Launch2").AddComponent<DaysPlayedCounter>();
        new GameObject("Launch3").AddComponent<DaysPlayedCounter>(); // the same day
        Assert.Equal(2, DaysPlayedCounter.Instance.DaysPlayed);
    }

    [Fact]
    public void J36_TestingModesReplaceTheLevelDataAndGodModeNeverFails()
    {
        InSaveFolder(3, save => // level 4 is upside-down in the data
        {
            string single = Isolated.Start("wait 1", "--save", save, "--single-chunk", "1");
            // Single-chunk mode replaces level 4's data with chunk 1 alone, so nothing upside-down
            // happens.
            Assert.Contains("[event] LevelStarted level 4 (chunks 1), preview\n", single);
            Assert.DoesNotContain("UpsideDown", single);
        });
        string god = Isolated.Start("wait 16", "--god-mode", "--chunk-sequence", "0,2");
        // God mode with a chunk sequence of 0 and 2 plays those chunks; after 16 s the emitters
        // have stopped and no failure is raised.
        InOrder(god, "[event] LevelStarted level 1 (chunks 0 2), preview", "[fluid] emitters stopped");
        Assert.DoesNotContain("LevelFailed", god);
    }
}
