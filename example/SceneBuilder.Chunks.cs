// The start's scene, its prefabs: the level template and the four chunks LevelsController.ChunksPrefabs lists (the
// indexes of src/Resources/Levels.txt), kept under the inactive prefab root so that their copies come out active.
// A chunk is as wide as the view and 10 units high, its sand 6 x 6 units; objects of one role share a name.
using System.Collections.Generic;
using Classes.Core.Effects;
using Classes.Core.Sound;
using Classes.Impl.Fluid;
using Classes.Impl.Levels;
using Classes.Impl.Levels.Chunks;
using Classes.Impl.Levels.Chunks.Environment;
using Classes.Impl.Levels.Chunks.Environment.Motion;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
using Classes.Impl.Voxels;
using Classes.Impl.Voxels.Core;
using DG.Tweening;
using Obi;
using TMPro;
using UnityEngine;

namespace Example
{
    public partial class SceneBuilder
    {
        public const int ChunkCount = 4;
        const float ChunkHeight = 10f;

        ExplosiveFX explosionFx;

        // The preview sweeps the level at 0.6 depth a second, on first attempts only.
        static Level BuildLevelTemplate(Transform prefabs)
        {
            var level = Add<Level>(prefabs, "Level");
            level.LevelPreviewSpeed = 0.6f;
            level.LevelPreviewEase = Ease.Linear;
            level.ForceShowPreview = false;
            level.ForceNoTutorial = false;
            return level;
        }

        // 0 starts levels; 1 starts or ends them (an initial tube and an end tube); 2 and 3 may flip and end them.
        // Level 1 (chunks 0 1) holds every kind of item.
        List<Chunk> BuildChunks(Transform prefabs)
        {
            explosionFx = Add<ExplosiveFX>(prefabs, "ExplosionFX");
            explosionFx.CameraShake = new ShakeEffect.ShakeInfo(new Vector3(0.3f, 0.3f, 0f), 0.4f);
            explosionFx.BlinkFx = Blink(0.8f);
            explosionFx.SoundFx = Sound("explosion");
            var chunks = new List<Chunk>();

            Transform chunk = AddChunk(prefabs, "Chunk0", ChunkType.Default, chunks);
            AddInitialTube(chunk, 0f, 4.2f);
            Gate gate = AddGate(chunk, 0f, -4.6f);
            AddInputTube<InputTube>(chunk, "GateTube", -1.8f, -3.6f, 10).OnFilledEvent.AddListener(gate.Open);
            AddGem(chunk, 1.8f, -3.6f);
            AddMotion<LevelItemMovement>(chunk, "Mover", 0f, -3.4f);

            chunk = AddChunk(prefabs, "Chunk1", ChunkType.Default, chunks);
            AddInitialTube(chunk, 2f, 4.2f);
            Explosive tnt = AddExplosive(chunk, "Tnt", Explosive.ExplosiveType.Tnt, -1.5f, 1.5f);
            InputTube tntTube = AddInputTube<InputTube>(chunk, "TntTube", -2f, 4.2f, 10);
            tntTube.OnFilledEvent.AddListener(tnt.Explode);
            tntTube.HideAndDestroyWhenFilled = true;
            AddExplosive(chunk, "WaterBomb", Explosive.ExplosiveType.WaterBomb, 1.2f, 0f);
            AddValve(chunk, -2f, -3.5f);
            AddMotion<LevelItemRotation>(chunk, "Rotor", 1f, -3.2f);
            AddEndTube(chunk, 0f, -4.2f);

            chunk = AddChunk(prefabs, "Chunk2", ChunkType.Flippable, chunks);
            AddGem(chunk, -1.5f, -3.4f);
            AddMotion<LevelItemMovement>(chunk, "Mover", 1f, -3.4f);
            AddEndTube(chunk, 1.8f, -4.2f);

            chunk = AddChunk(prefabs, "Chunk3", ChunkType.Flippable, chunks);
            AddExplosive(chunk, "WaterBomb", Explosive.ExplosiveType.WaterBomb, -1f, -2f);
            AddMotion<LevelItemRotation>(chunk, "Rotor", 1.5f, -3.4f);
            AddEndTube(chunk, -1.8f, -4.2f);
            return chunks;
        }

        // Anchors at the top and bottom; the sand's map set on its controller and skinned by the skin materials.
        Transform AddChunk(Transform prefabs, string name, ChunkType type, List<Chunk> chunks)
        {
            var chunk = Add<Chunk>(prefabs, name);
            chunk.Type = type;
            chunk.TopAnchor = Obj("TopAnchor", chunk.transform, 0f, ChunkHeight / 2f).transform;
            chunk.BottomAnchor = Obj("BottomAnchor", chunk.transform, 0f, -ChunkHeight / 2f).transform;
            chunk.VoxelMapController = Add<VoxelMapController>(chunk.transform, "Sand", 0f, 0.5f);
            chunk.VoxelMapController.IsDiggingEnabled = true;
            VoxelMap map = chunk.VoxelMapController.VoxelMap = Add<VoxelMap>(chunk.VoxelMapController.transform, "Map");
            map.Width = map.Height = ViewWidth;
            map.ChunkResolutionX = map.ChunkResolutionY = 3;
            map.VoxelResolutionX = map.VoxelResolutionY = 10;
            map.SurfaceMaterial = sandMaterial;
            map.WallMaterial = rockMaterial;
            chunks.Add(chunk);
            return chunk.transform;
        }

        // A tube body to shake and a looping fluid sound.
        static T AddTube<T>(Transform chunk, string name, float x, float y) where T : TubeBase
        {
            var tube = Add<T>(chunk, name, x, y);
            tube.ShakeTarget = Add<SpriteRenderer>(tube.transform, "Body");
            tube.Sfx = Add<LoopableSoundFx>(tube.transform, name + " sfx");
            tube.Sfx.Source = Source(tube.Sfx.transform, Clip("fluid"));
            return tube;
        }

        // Its emitter (moved to the level by its script) gives 15 particles a second.
        static void AddInitialTube(Transform chunk, float x, float y)
        {
            var tube = AddTube<InitialTube>(chunk, "InitialTube", x, y);
            tube.ShakePowerWhenEmitting = 1;
            GameObject emitter = Obj("Emitter", tube.transform, 0f, -0.5f);
            emitter.AddComponent<ObiEmitter>().speed = 0.75f;
            emitter.AddComponent<ObiParticleRenderer>();
            tube.ConnectedEmitter = emitter.AddComponent<FluidEmitterBase>();
        }

        // Its percentage label keeps its look in a mirrored chunk and in an upside-down level.
        static T AddInputTube<T>(Transform chunk, string name, float x, float y, int target) where T : InputTube
        {
            var tube = AddTube<T>(chunk, name, x, y);
            tube.TargetFluidInside = target;
            tube.UnityCollider = tube.gameObject.AddComponent<BoxCollider2D>();
            tube.ObiCollider = tube.gameObject.AddComponent<ObiCollider2D>();
            GameObject label = Obj("Label", tube.transform, 0f, 0.6f);
            label.AddComponent<CanvasGroup>();
            tube.UIFillPercentageLabel = label.AddComponent<TextMeshProUGUI>();
            tube.FlipXKeepScaleObjects = new List<GameObject> { label };
            tube.UpsideDownKeepScaleObjects = new List<GameObject> { label };
            tube.FillEffects.BlinkEffectEnabled = tube.FillEffects.SoundEffectEnabled = tube.FillEffects.TapticEffectEnabled = true;
            tube.FillEffects.Sound = Sound("tube-filled");
            tube.FillEffects.Blink = Blink(0.5f);
            return tube;
        }

        // 30 % of the emitter's fluid less what the other tubes need.
        static void AddEndTube(Transform chunk, float x, float y)
        {
            var tube = AddInputTube<EndTube>(chunk, "EndTube", x, y, 30);
            tube.RelativeTargetFluidsInside = true;
        }

        static void AddGem(Transform chunk, float x, float y)
        {
            var gem = Add<Gem>(chunk, "Gem", x, y);
            gem.TargetFluids = 5;
            gem.FillRenderer = Add<SpriteRenderer>(gem.transform, "Fill");
            gem.UnityCollider = gem.gameObject.AddComponent<CircleCollider2D>();
            gem.ObiCollider = gem.gameObject.AddComponent<ObiCollider2D>();
            gem.CollectSound = Sound("gem");
            gem.CollectBlinkEffect = Blink(0.3f);
        }

        // A water bomb takes 5 particles, a TNT waits for its Explode call; either goes off 0.5 s later.
        Explosive AddExplosive(Transform chunk, string name, Explosive.ExplosiveType type, float x, float y)
        {
            var bomb = Add<Explosive>(chunk, name, x, y);
            bomb.Type = type;
            bomb.FluidsToExplode = 5;
            bomb.ExplosionDelay = 0.5f;
            bomb.ColorTintEnabled = true;
            bomb.ColorTintEndColor = Color.red;
            bomb.FXPrefab = explosionFx;
            bomb.Renderer = Add<SpriteRenderer>(bomb.transform, "Body");
            bomb.UnityCollider = bomb.gameObject.AddComponent<CircleCollider2D>();
            bomb.ObiCollider = bomb.gameObject.AddComponent<ObiCollider2D>();
            bomb.PreExplodeShake = bomb.Renderer.gameObject.AddComponent<DOTweenAnimation>();
            bomb.PreExplodeShake.animationType = DOTweenAnimation.AnimationType.ShakePosition;
            bomb.PreExplodeShake.endValueV3 = new Vector3(0.05f, 0.05f, 0f);
            bomb.PreExplodeShake.duration = 0.5f;
            bomb.PreExplodeShake.loops = -1;
            return bomb;
        }

        // A line between two anchors and the "Collider" child that opening removes.
        static Gate AddGate(Transform chunk, float x, float y)
        {
            var gate = Add<Gate>(chunk, "Gate", x, y);
            gate.LineRenderer = Add<LineRenderer>(gate.transform, "Line");
            gate.LineRenderer.positionCount = 2;
            gate.Anchor1 = Obj("Anchor1", gate.transform, -1f);
            gate.Anchor2 = Obj("Anchor2", gate.transform, 1f);
            Add<BoxCollider2D>(gate.transform, "Collider");
            gate.OpenSound = Sound("gate");
            gate.OpenBlink = Blink(0.3f);
            return gate;
        }

        // Turning the wheel moves the slider 0.005 a degree, up to 1.5 either way.
        static void AddValve(Transform chunk, float x, float y)
        {
            var valve = Add<Valve>(chunk, "Valve", x, y);
            valve.RotationSource = Obj("Wheel", valve.transform);
            valve.MovementTarget = Add<BoxCollider2D>(valve.transform, "Slider", 0.5f).gameObject;
            valve.MovementRotationFactor = 0.005f;
            valve.MaxMovementOffset = 1.5f;
            valve.InitialRotations = new List<float> { 0f, 90f, 180f };
        }

        // A kinematic body the fluid bounces off, looping its motion every 2 s.
        static void AddMotion<T>(Transform chunk, string name, float x, float y) where T : LevelItemMotion
        {
            GameObject item = Obj(name, chunk, x, y);
            item.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            item.AddComponent<ObiRigidbody2D>();
            item.AddComponent<T>().Time = 2f;
            Add<SpriteRenderer>(item.transform, "Body").gameObject.AddComponent<BoxCollider2D>();
        }
    }
}
