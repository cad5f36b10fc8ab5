/*
 * Play-mode job tests that drive a built level scene with text scripts of waits, clicks, touches,
 * keys and fluid commands. Each test then checks the log text returned by Play or Start and the
 * state of the singleton controllers. Build from JobScene supplies the Commands object. Most facts
 * run a static body through Isolated.Run, while J20 calls Isolated.Start directly with a script
 * and optional arguments. Timings count from the start of the scene, so the waits in each body add
 * up in order.
 */
using System.Linq;
using Classes.Core.Effects;
using Classes.Impl.Fluid;
using Classes.Impl.Levels;
using Classes.Impl.Levels.Chunks.Environment;
using Classes.Impl.Levels.Musics;
using Classes.Impl.Levels.Skins;
using Classes.Impl.Levels.UI;
using Classes.Impl.VirtualCurrency;
using Example;
using Obi;
using UnityEngine;
using Xunit;
using static JobScene;

/// <summary>Jobs J19-J24 (play): wind, fluid look, skins, background and music through the start's scene.</summary>
public class WindLookJobTests
{
    [Fact]
    public void J19_WindButtonBlowsForItsDurationWithShakeAndATouchClosesTheSelector() => Isolated.Run(nameof(WindBody));

    static void WindBody()
    {
        Commands commands = Build();
        UILevelWindSelector selector = UILevelWindSelector.Instance;
        // The wind button is clicked 3.2 s in, and after 0.5 s more the selector must be shown at
        // full opacity.
        commands.Play("wait 3.2\nclick OnWindClick\nwait 0.5");
        Assert.True(selector.IsShown && selector.CanvasGroup.alpha == 1f);
        string output = commands.Play("click OnLeftWindClick");
        // The active shake info is the very object held as the fluid controller's wind shake.
        Assert.Same(FluidController.Instance.WindShake, GameEffectsBase.GetEffectInstanceInInstance<ShakeEffect>().ActualShakeInfo);
        // Blowing starts on the click and stops only after the 0.2 s wait begins, so the wind
        // lasts between 0.9 and 1.1 s.
        InOrder(output + commands.Play("wait 0.9\nwait 0.2"), "[wind] blowing left", "> wait 0.2", "[wind] stopped");
        Assert.False(selector.CanvasGroup.gameObject.activeSelf);

        // A touch and release while the selector is open must close it without choosing a wind.
        commands.Play("click OnWindClick\nwait 0.5\ntouch 540 1000\nrelease\nwait 0.3");
        Assert.False(selector.IsShown || selector.CanvasGroup.gameObject.activeSelf);
    }

    [Fact]
    public void J20_KeysTurnTheFakeGyroscopeAndSetTheWind()
    {
        // D held for 1 gives +20 and A held for 3 takes 60 away, leaving -40. The wind intensity
        // logged is a tenth of the angle: 2.00, then -4.00.
        InOrder(Isolated.Start("key D 1\nkey A 3"), "[wind] gyroscope at 20.0, wind intensity 2.00", "[wind] gyroscope at -40.0, wind intensity -4.00");
        // With the flag the angle still changes, but no wind is derived from it.
        Assert.Contains("[wind] gyroscope at 20.0, no gyroscope wind", Isolated.Start("key D 1", "--no-gyroscope"));
    }

    [Fact]
    public void J21_ShopFluidColourFillsGemsAndThePresetSizesSolverAndEmitters() => Isolated.Run(nameof(FluidLookBody));

    static void FluidLookBody()
    {
        Commands commands = Build();
        commands.Play("wait 4");
        FluidController fluid = FluidController.Instance;
        Assert.Equal(FluidController.FluidType.Water, fluid.CurrentFluidType);
        // The solver holds 122 particles while each emitter holds 120.
        Assert.Equal(122, fluid.Solver.maxParticles);
        Assert.All(fluid.CurrentEmitters, emitter => Assert.Equal(120, emitter.ObiEmitter.NumParticles));

        VirtualCurrencyController.Instance.Amount = 50;
        commands.Play("click OnMenuClick\nclick OnCustomizeClick\nclick RUBYView.OnClick\nclick Close\nclick Hide\nfluid Gem 2");
        var ruby = new Color(0.9f, 0.1f, 0.3f);
        SpriteRenderer fill = Level.Current.GetComponentInChildren<Gem>().FillRenderer;
        // After the fluid command, the gem's fill is expected to take the fluid colour and a
        // vertical scale of 0.4.
        Assert.Equal((ruby, ruby, 0.4f), (fluid.GetFluidColor(), fill.color, fill.transform.localScale.y));

        fluid.SetFluidRenderMode(FluidController.FluidType.Smoke);
        Assert.Same(fluid.SmokeFluidMaterial, fluid.MainFluidRenderer.fluidMaterial);
        // In smoke mode the reported fluid colour comes from the smoke material's _Color.
        Assert.Equal(fluid.SmokeFluidMaterial.GetColor("_Color"), fluid.GetFluidColor());

        // Foam switched off stays off once the emitter starts.
        var foamy = new GameObject("Foamy", typeof(ObiEmitter), typeof(ObiParticleRenderer), typeof(ObiFoamGenerator), typeof(FluidEmitterBase)).GetComponent<FluidEmitterBase>();
        // Foam is disabled before emitting starts, and one 0.1 s step later the emitter runs while
        // the foam stays off.
        foamy.DisableFoamGeneratorIfExist();
        foamy.StartEmitting();
        commands.Play("wait 0.1");
        Assert.True(foamy.IsObiEmitterEnabled);
        Assert.False(foamy.GetComponent<ObiFoamGenerator>().enabled);
    }

    [Fact]
    public void J22_SkinsComeInBlocksPerLevelExclusiveFirstAndColourTheLevel() => Isolated.Run(nameof(SkinsBody));

    static void SkinsBody()
    {
        Build(3).Play("wait 1"); // level 4 has the exclusive skin
        LevelSkinsController skins = LevelSkinsController.Instance;
        // Indices 0 to 6 map to levels 1 to 7. Level 4 gets the exclusive Ice skin, and the others
        // cycle through the block Desert, Desert, Cave.
        Assert.Equal(new[] { "Desert", "Desert", "Cave", "Ice", "Desert", "Desert", "Cave" }, Enumerable.Range(0, 7).Select(n => skins.GetSkinForLevel(n).name));
        LevelSkin ice = skins.CurrentSkin;
        Assert.Equal("Ice", ice.name);
        Assert.Equal(ice.BackgroundColor, Camera.main.backgroundColor);
        // The current skin colours the camera background and the _MainColor of the shared sand and
        // rock materials.
        Assert.Equal((ice.SandColor, ice.RockColor), (skins.SandMaterial.GetColor("_MainColor"), skins.RockMaterial.GetColor("_MainColor")));
    }

    [Fact]
    public void J23_BackgroundMovesAgainstTheCameraByItsParallaxVelocity() => Isolated.Run(nameof(ParallaxBody));

    static void ParallaxBody()
    {
        Commands commands = Build();
        commands.Play("wait 0.35"); // LevelStarted at 0.3 s lines the background up with the camera
        Transform camera = Camera.main.transform, background = LevelBackground.Instance.transform;
        float start = camera.position.y;
        // The comparison is to three decimal places.
        Assert.Equal(start, background.position.y, 3);
        commands.Play("wait 2.5"); // the preview sweeps the camera up to the top
        Assert.True(camera.position.y > start + 1f);
        // It rides with the camera and lags by the parallax.
        Assert.Equal(-(camera.position.y - start) * LevelBackground.Instance.ParallaxVelocity, camera.InverseTransformPoint(background.position).y, 3);
    }

    [Fact]
    public void J24_MusicFadesInAfterItsDelayPausesForTheMenuAndFadesOutOnCompletion() => Isolated.Run(nameof(MusicBody));

    static void MusicBody()
    {
        Commands commands = Build();
        AudioSource source = LevelMusicsController.Instance.MusicsAudioSource;
        Assert.DoesNotContain("Music", commands.Play("wait 1.25")); // LevelStarted at 0.3 s, 1 s delay
        // Music starts between 1.25 and 1.35 s and is still fading in; 0.4 s later it has reached
        // 0.6.
        Assert.Contains("[audio] Play music-", commands.Play("wait 0.1"));
        Assert.InRange(source.volume, 0.01f, 0.5f);
        commands.Play("wait 0.4");
        Assert.Equal(0.6f, source.volume, 3);
        string clip = source.clip.name;

        Assert.DoesNotContain("Stop Music", commands.Play("wait 2\nclick OnMenuClick\nwait 0.2"));
        // The stop comes between 0.2 and 0.35 s after the menu opens, and hiding the menu plays
        // the same clip again on the Music source.
        InOrder(commands.Play("wait 0.15\nclick Hide"), "[audio] Stop Music", "[audio] Play " + clip + " on Music");
        // After the end command the music keeps playing for 0.8 s and stops within the next 0.2 s.
        Assert.DoesNotContain("Stop Music", commands.Play("fluid EndTube 30\nwait 0.8"));
        Assert.Contains("[audio] Stop Music", commands.Play("wait 0.2"));
        // Level 2 starts 0.6 s after the click: a pause menu opened within the delay holds the start until it closes.
        Assert.DoesNotContain("Play music-", commands.Play("click OnNextLevelClick\nwait 1\nclick OnMenuClick\nwait 2"));
        string next = commands.Play("click Hide\nwait 2");
        // Splitting on the marker gives two pieces only when it occurs exactly once.
        Assert.Equal(2, next.Split("Play music-").Length); // one start
        Assert.DoesNotContain("Play " + clip, next); // not the same clip twice
    }
}
