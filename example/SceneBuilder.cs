// The start's scene: builds in code the objects, components and field values a scene file would hold, under
// inactive roots, then activates them the way a scene loads. This file holds the camera and the game's controllers
// and effects; SceneBuilder.UI.cs builds the UI, SceneBuilder.Chunks.cs the level template and the chunk prefabs.
using System.Collections.Generic;
using Classes.Core;
using Classes.Core.Effects;
using Classes.Core.External.Ads;
using Classes.Core.External.Ads.Impl.Ketchapp;
using Classes.Core.External.InApp;
using Classes.Core.External.Social;
using Classes.Core.Sound;
using Classes.Core.States;
using Classes.Core.Utils.iPhoneXSpecific;
using Classes.Impl.Ads;
using Classes.Impl.Customization;
using Classes.Impl.Fluid;
using Classes.Impl.Levels;
using Classes.Impl.Levels.Chunks.Environment;
using Classes.Impl.Levels.Musics;
using Classes.Impl.Levels.Skins;
using Classes.Impl.Levels.Testing;
using Classes.Impl.Levels.UpsideDown;
using Classes.Impl.Loading;
using Classes.Impl.Missions;
using Classes.Impl.Missions.Impl;
using Classes.Impl.Utils;
using Classes.Impl.VirtualCurrency;
using Classes.Impl.Voxels;
using Obi;
using UnityEngine;
using UnityEngine.UI;
using Tier = Classes.Impl.Customization.FluidCustomizationItem.FluidCustomizationItemTier;

namespace Example
{
    /// <summary>
    /// What the command-line options change in the scene: the settings of LevelsTestingController.
    /// </summary>
    public class SceneOptions
    {
        /// <summary>
        /// Index into the built chunk prefabs to test alone; when set it wins over ChunkSequence,
        /// and null leaves the single-chunk test off.
        /// </summary>
        public int? SingleChunk;
        /// <summary>
        /// Chunk prefab indexes to play in order; repeats are allowed, and each index must fall
        /// inside the chunk prefab list or the build throws.
        /// </summary>
        public List<int> ChunkSequence;
        /// <summary>
        /// Copied to the testing controller's IsGodModeEnabled.
        /// </summary>
        public bool GodMode;
    }

    public partial class SceneBuilder
    {
        /// <summary>
        /// World units the camera shows across (CameraFixedWidth's anchors): 1080 screen pixels, 180 a unit.
        /// </summary>
        public const float ViewWidth = 6f;

        /// <summary>
        /// Set by BuildCamera, which Build calls before BuildGame hands it to the gameplay
        /// controller.
        /// </summary>
        Camera camera;
        /// <summary>
        /// Both renderers sit on the camera object and are passed on to the fish-eye effect and the
        /// fluid controller.
        /// </summary>
        FishEyeEffectRenderer fishEyeRenderer;
        ObiSimpleFluidRenderer fluidRenderer;
        /// <summary>
        /// Assigned inside BuildGame during the skins setup, before the level template and chunks
        /// are built at its end.
        /// </summary>
        Material sandMaterial, rockMaterial;

        // UI parts the controllers point at (BuildUI sets them before BuildGame runs).
        CanvasGroup loadingScreen;
        Image blinkImage;
        GameObject bannerPanel;
        RectTransform squareAdPosition;

        /// <summary>
        /// Builds and activates the scene: camera, then the controllers, then the UI; the prefabs stay under an
        /// inactive root. The caller sets up the host (Engine) first.
        /// </summary>
        public static void Build(SceneOptions options)
        {
            var builder = new SceneBuilder();
            // Each root starts inactive, so no component added under it runs Awake or OnEnable
            // until the SetActive calls below.
            GameObject camera = builder.BuildCamera(), ui = Root("UI"), game = Root("Game");

            builder.BuildUI(ui.transform);
            // A null options gives default settings: no test mode chosen and god mode off.
            builder.BuildGame(game.transform, Root("Prefabs").transform, options ?? new SceneOptions());
            // Activation order is camera, game, then UI, so the controllers wake before the UI
            // tree does.
            camera.SetActive(true);
            game.SetActive(true);
            ui.SetActive(true);
        }

        GameObject BuildCamera()
        {
            GameObject go = Root("Main Camera");
            go.tag = "MainCamera";
            // Ten units behind the origin, so sprites at z = 0 lie in front of the camera.
            go.transform.position = new Vector3(0f, 0f, -10f);
            camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            var fixedWidth = go.AddComponent<CameraFixedWidth>();
            // The anchors sit at x = -3 and x = 3 in the camera's local space, half of ViewWidth
            // to each side.
            fixedWidth.Left = Obj("Left", go.transform, -ViewWidth / 2f).transform;
            fixedWidth.Right = Obj("Right", go.transform, ViewWidth / 2f).transform;
            // Added switched off, like the fish-eye renderer below.
            go.AddComponent<MobileGlitchCameraShader>().enabled = false;
            fishEyeRenderer = go.AddComponent<FishEyeEffectRenderer>();
            fishEyeRenderer.Camera = camera;
            fishEyeRenderer.Material = Mat("Hidden/FishEye");
            fishEyeRenderer.enabled = false;
            fluidRenderer = go.AddComponent<ObiSimpleFluidRenderer>();
            // The background rides with the camera, lagging by its parallax.
            Add<SpriteRenderer>(go.transform, "Background").gameObject.AddComponent<LevelBackground>();
            return go;
        }

        // The controllers in Awake order: effects before anything plays them, the currency and customization before the
        // music and the labels read them.
        void BuildGame(Transform game, Transform prefabs, SceneOptions options)
        {
            Add<GameplayController>(game, "Gameplay").Camera = camera;
            var sound = Add<SoundController>(game, "Sound");
            // The effects source has no clip; it lives on the Sound object itself.
            sound.EffectsSource = Source(sound.transform);
            Transform effects = Add<GameEffectsBase>(game, "Effects").transform;
            Add<ShakeEffect>(effects, "Shake");
            Add<TapticEffect>(effects, "Taptic");
            Add<FishEyeEffect>(effects, "FishEye").Renderer = fishEyeRenderer;
            // BlinkEffect toggles the image's object while blinking, so the image must be on an
            // object apart from the Blink one; here it belongs to the UI tree.
            Add<BlinkEffect>(effects, "Blink").Image = blinkImage;
            Add<UpsideDownGlitchEffect>(game, "UpsideDownGlitch").GlitchSound = Sound("glitch");
            Add<VirtualCurrencyController>(game, "VirtualCurrency");
            Add<ScoreController>(game, "Score");
            // Each Fluid or Music item gets an asset name of its prefix plus display name, such as
            // FluidWATER or MusicCALM, with the number as its gem price; WATER costs 0.
            Add<CustomizationController>(game, "Customization").Items = new List<CustomizationItemBase>
            {
                Fluid("WATER", 0, Tier.Common, new Color(0.2f, 0.5f, 1f)), Fluid("LIME", 20, Tier.Common, new Color(0.6f, 1f, 0.2f)),
                Fluid("RUBY", 50, Tier.Rare, new Color(0.9f, 0.1f, 0.3f)), Fluid("GOLD", 100, Tier.Epic, new Color(1f, 0.8f, 0.1f)),
                Music("CALM", 30, 1), Music("DRIVE", 60, 3)
            };
            BuildFluid(game);

            var digging = Add<VoxelMapDiggingController>(game, "Digging");
            digging.MinThreshold = 0.01f; // squared moves in world units: 0.1 digs, up to 1 is filled in
            digging.MaxThreshold = 0.02f;
            digging.InterpolationStep = 0.1f;
            digging.ExplosionRadius = 0.8f;
            digging.DiggingShakeSpeed = 40f;
            digging.DiggingShakeMultiplier = 0.03f;
            // The loop sound gets a one-second clip named dig on its own child object.
            digging.DiggingSfx = Add<LoopableSoundFx>(digging.transform, "DiggingSfx");
            digging.DiggingSfx.Source = Source(digging.DiggingSfx.transform, Clip("dig"));
            digging.DiggingParticleFx = Add<ParticleSystem>(digging.transform, "DiggingParticles");

            // Two skins in turn, two levels each; an exclusive one (inactive, so out of the turn) for the fourth level.
            var skins = Add<LevelSkinsController>(game, "Skins");
            // The chained assignments also keep both materials in the builder's fields.
            skins.SandMaterial = sandMaterial = Mat("Voxels/Surface");
            skins.RockMaterial = rockMaterial = Mat("Voxels/Wall");
            // One 4 by 4 texture serves as both defaults.
            skins.DefaultSandTexture = skins.DefaultRockTexture = new Texture2D(4, 4);
            skins.LevelsPerSkin = 2;
            // Skin derives the rock colour by halving every channel of the sand colour, alpha
            // included: Desert sand (0.9, 0.75, 0.45, 1) gives rock (0.45, 0.375, 0.225, 0.5).
            Skin(skins.transform, "Desert", new Color(0.9f, 0.75f, 0.45f), new Color(0.3f, 0.6f, 0.9f));
            Skin(skins.transform, "Cave", new Color(0.6f, 0.5f, 0.4f), new Color(0.1f, 0.1f, 0.15f));
            LevelSkin ice = Skin(skins.transform, "Ice", new Color(0.85f, 0.95f, 1f), new Color(0.7f, 0.85f, 1f));
            ice.gameObject.SetActive(false);
            // LevelNumber 3 marks the fourth level, so this numbering counts from zero.
            skins.LevelsExclusiveSkins = new List<LevelSkinsController.LevelExclusiveSkin> { new LevelSkinsController.LevelExclusiveSkin { Skin = ice, LevelNumber = 3 } };

            var music = Add<LevelMusicsController>(game, "Music");
            music.MusicsAudioSource = Source(music.transform);
            music.MusicsAudioSource.loop = true;
            // Each tune is a 90-second clip at volume 0.6.
            music.Clips = new List<LevelMusicsController.LevelMusicClip> { Tune("music-1"), Tune("music-2") };

            var missions = Add<MissionsController>(game, "Missions");
            missions.AllMissions = new List<MissionBase>
            {
                Mission<CollectGemsMission>(2, 10), Mission<ExplodeTNTsMission>(1, 5), Mission<ReachLevelMission>(1, 5), Mission<UseTubesMission>(2, 10)
            };
            // Indexes into AllMissions, giving UseTubes, CollectGems, ExplodeTNTs, then
            // ReachLevel; each must be below its count of four.
            missions.PreGeneratedMissionsIndexes = new List<int> { 3, 0, 1, 2 };
            missions.MinLevelToStartMission = 1;

            var ads = Add<AdsController>(game, "Ads");
            ads.SquareAdShowPosition = squareAdPosition;
            ads.UIIPhoneXBannerPanel = bannerPanel;
            // Controllers with no settings here keep their component defaults.
            Add<KetchappAdsController>(game, "KetchappAds");
            Add<GameAdsController>(game, "GameAds");
            Add<InAppController>(game, "InApp");
            Add<IPhoneXDetection>(game, "IPhoneXDetection");
            Add<ShareController>(game, "Share");
            // The address RedirectController opens for the rating page; an empty one would only
            // log a warning.
            Add<RedirectController>(game, "Redirect").RatingPageUrl = "https://example.com/rate";
            Add<LoadingController>(game, "Loading");
            Add<DaysPlayedCounter>(game, "DaysPlayed");

            var levels = Add<LevelsController>(game, "Levels");
            // Both builders place their prefabs under the inactive Prefabs root, so the templates
            // themselves never wake.
            levels.LevelPrefab = BuildLevelTemplate(prefabs);
            levels.ChunksPrefabs = BuildChunks(prefabs);
            // Set by BuildUI, which Build runs before this method.
            levels.LoadingScreen = loadingScreen;

            var testing = Add<LevelsTestingController>(game, "LevelsTesting");
            testing.IsGodModeEnabled = options.GodMode;
            // SingleChunk is checked first; with neither option set, TestMode keeps its default.
            if (options.SingleChunk.HasValue)
            {
                testing.TestMode = LevelTestMode.SingleChunk;
                // An index outside the chunk prefab list throws here, before the scene activates.
                testing.SingleChunk = levels.ChunksPrefabs[options.SingleChunk.Value];
            }
            else if (options.ChunkSequence != null)
            {
                testing.TestMode = LevelTestMode.ChunksSequence;
                // Maps indexes to prefabs in order, so a sequence of 2, 0, 2 tests chunk 2, chunk
                // 0, then chunk 2 again.
                testing.ChunksSequence = options.ChunkSequence.ConvertAll(index => levels.ChunksPrefabs[index]);
            }
        }

        // The solver, the wind zones (the button wind off until used; the gyroscope wind switched on by the controller
        // when the device has one), the renderer with the water and smoke materials, and one quality preset.
        void BuildFluid(Transform game)
        {
            var fluid = Add<FluidController>(game, "Fluid");
            fluid.Solver = Add<ObiSolver>(fluid.transform, "Solver");
            fluid.FluidWind = Add<ObiAmbientForceZone>(fluid.transform, "FluidWind");
            fluid.FluidWind.enabled = false;
            fluid.FluidWindDuration = 1f;
            fluid.WindShake = new ShakeEffect.ShakeInfo(new Vector3(0.1f, 0.1f, 0f), 0.3f);
            fluid.GyroscopeWind = Add<ObiAmbientForceZone>(fluid.transform, "GyroscopeWind");
            fluid.GyroscopeWind.enabled = false;
            fluid.GyroscopeWindForceMultiplier = 0.1f;
            fluid.FakeFluidWindGyroscopeSpeed = 20f;
            fluid.WaterFluidMaterial = Mat("Obi/Fluid/Water", new Color(0.2f, 0.5f, 1f));
            fluid.SmokeFluidMaterial = Mat("Obi/Fluid/Smoke", new Color(0.7f, 0.7f, 0.7f));
            fluid.MainFluidRenderer = fluidRenderer;
            // The renderer starts with the same material instance the controller holds as its
            // water material.
            fluidRenderer.fluidMaterial = fluid.WaterFluidMaterial;
            fluid.QualityPresets = new List<FluidQualityPreset>
            {
                new FluidQualityPreset { NumFluidsInEmitter = 120, FluidMaterial = ScriptableObject.CreateInstance<ObiEmitterMaterialFluid>() }
            };
        }

        static LevelSkin Skin(Transform parent, string name, Color sand, Color background)
        {
            var skin = Add<LevelSkin>(parent, name);
            skin.SandColor = sand;
            skin.RockColor = sand * 0.5f;
            skin.BackgroundColor = background;
            return skin;
        }

        // Assets: customization items need unique names (their saved state is keyed by them).

        static FluidCustomizationItem Fluid(string displayName, int gems, Tier tier, Color color)
        {
            var item = Asset<FluidCustomizationItem>("Fluid" + displayName, gems);
            item.DisplayNameLocalizationKey = displayName;
            item.Tier = tier;
            item.Color = color;
            return item;
        }

        static MusicsCustomizationItem Music(string displayName, int gems, int unlockLevel)
        {
            var item = Asset<MusicsCustomizationItem>("Music" + displayName, gems);
            item.DisplayNameLocalizationKey = displayName;
            item.UnlockLevel = unlockLevel;
            item.Clip = Tune(item.name);
            return item;
        }

        static T Mission<T>(int increasePerMission, int maxAmount) where T : ProgressiveMissionBase
        {
            // Named after the mission type, such as CollectGemsMission.
            var mission = Asset<T>(typeof(T).Name);
            mission.IncreasePerMission = increasePerMission;
            mission.MaxAmount = maxAmount;
            return mission;
        }

        static T Asset<T>(string name, int gems = 0) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            // Only customization items take the price; for other assets the gems argument is
            // ignored.
            if (asset is CustomizationItemBase item) item.Gems = gems;
            return asset;
        }

        static LevelMusicsController.LevelMusicClip Tune(string name)
        {
            // Volume is fixed at 0.6 for every tune built this way, customization tunes included.
            return new LevelMusicsController.LevelMusicClip { Clip = Clip(name, 90), Volume = 0.6f };
        }

        // Objects are parented before they get components, so nothing wakes under an inactive root.

        static GameObject Root(string name)
        {
            var go = new GameObject(name);
            // Deactivated right after creation, before any component is added, so children built
            // under it stay asleep.
            go.SetActive(false);
            return go;
        }

        static GameObject Obj(string name, Transform parent, float x = 0f, float y = 0f)
        {
            var go = new GameObject(name);
            // Passing false keeps the local values, so the next line sets the position relative to
            // the parent.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        static T Add<T>(Transform parent, string name, float x = 0f, float y = 0f) where T : Component
        {
            return Obj(name, parent, x, y).AddComponent<T>();
        }

        static AudioSource Source(Transform owner, AudioClip clip = null)
        {
            // The source goes on the owner's own object, so one object can hold several sources.
            var source = owner.gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            return source;
        }

        static AudioClip Clip(string name, int seconds = 1)
        {
            // Mono at 44100 Hz, one second per unit: a 90-second tune is 3,969,000 samples; no
            // sample data is written here.
            return AudioClip.Create(name, seconds * 44100, 1, 44100, false);
        }

        static SoundData Sound(string clip)
        {
            return new SoundData { Clip = Clip(clip) };
        }

        static BlinkEffect.BlinkInfo Blink(float alpha)
        {
            // BlinkInfo keeps its default 0.2-second fade-in and fade-out; only the peak alpha
            // changes.
            return new BlinkEffect.BlinkInfo { Color = new Color(1f, 1f, 1f, alpha) };
        }

        static Material Mat(string shader, Color color = default)
        {
            var material = new Material(Shader.Find(shader)) { name = shader };
            // Without a colour argument _Color is set to transparent black, (0, 0, 0, 0).
            material.SetColor("_Color", color);
            return material;
        }
    }
}
