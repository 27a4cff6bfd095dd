// The engine's part of the start: the scene and its prefabs, built in code with the engine
// stand-in as a Unity scene would hold them, with blank placeholder art.
using System.Collections.Generic;
using NordeTix;
using NordeTix.Audio;
using NordeTix.Logic;
using NordeTix.Utils;
using UnityEngine;

/// <summary>
/// Builds the playable scene in code: managers, four lanes under the level, and inactive prefabs
/// for the effect, the projectile and each lane item. Set and Get calls name serialized fields, as
/// AudioManager's audioObjects. The public fields are the handles the driver uses: Events to
/// subscribe, Level to place items, and Fire to shoot.
/// </summary>
public class GameScene
{
    public readonly LevelController Level;

    public readonly ProjectileGenerator Generator;

    public readonly GameLogicEventManager Events;

    public readonly AudioObjects Audio;

    public readonly BasicVisualEffect HitEffect;

    /// <summary>
    /// Three splash colours and three projectile sprites go to the generator; the two skin sprites
    /// and textures go into each toy's variations.
    /// </summary>
    public readonly Color[] SplashColors = { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1) };

    public readonly Sprite[] ProjectileSprites = { new Sprite(), new Sprite(), new Sprite() };

    public readonly Sprite[] SkinSprites = { new Sprite(), new Sprite() };

    public readonly Texture2D[] SkinTextures = { new Texture2D(1, 1), new Texture2D(1, 1) };

    public readonly Sprite CoinSprite = new Sprite();

    /// <summary>
    /// Unloads the previous scene, then fills this one while it is inactive and wakes it whole, as
    /// a loaded scene is.
    /// </summary>
    public GameScene()
    {
        // Unloading first lets MonoSingleton's Instance find this scene's managers and not an
        // earlier scene's.
        EngineLoop.UnloadScene();
        GameObject scene = new GameObject("Scene");
        // LevelController and CoinRewardPoolUiController build their pools in Awake from prefab
        // fields that are set below, so waking must wait until the whole scene has been wired.
        scene.SetActive(false);

        Events = Add<GameLogicEventManager>(scene, "Events");
        Add<AnalyticsManager>(scene, "Analytics");
        Add<CollisionMapManager>(scene, "CollisionMap");
        Audio = (AudioObjects)Add<AudioManager>(scene, "Audio").Get("audioObjects");
        Audio.Set("dynoSpit", Add<AudioSource>(scene, "DynoSpit")).Set("toySplash", Add<AudioSource>(scene, "ToySplash"));
        Add<CoinRewardPoolUiController>(scene, "Coins").Set("coinPrefab", Prefab("Coin").AddComponent<SpriteRenderer>());

        // One particle array is shared by the effect, which plays it and returns to its pool once
        // it stops, and by the velocity sync component.
        GameObject hitEffect = Prefab("HitEffect");
        ParticleSystem[] splash = { hitEffect.AddComponent<ParticleSystem>() };
        HitEffect = hitEffect.AddComponent<BasicVisualEffect>().Set("particleSystems", splash);
        hitEffect.AddComponent<ProjectileSplashVelocitySync>().Set("ps", splash);

        GameObject projectile = Prefab("Projectile");
        SpriteRenderer projectileRenderer = projectile.AddComponent<SpriteRenderer>();
        projectile.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        projectile.AddComponent<ProjectileController>()
            .Set("projectileCollisionController", projectile.AddComponent<ProjectileCollisionController>())
            .Set("projectileHitVFX", HitEffect)
            .Set("trailParticleSystems", new[] { Add<ParticleSystem>(projectile, "Trail") });
        projectile.AddComponent<ProjectileRefractionController>().Set("projectileRenderer", projectileRenderer).Set("tiling", new Vector2(1, 1)).Set("offsetSpeed", 0.5f);
        Generator = Add<ProjectileGenerator>(scene, "Projectiles")
            .Set("projectileControllerPrefab", projectile.GetComponent<ProjectileController>())
            .Set("projectileSplashColors", SplashColors)
            .Set("projectileSprites", ProjectileSprites);

        Level = Add<LevelController>(scene, "Level");
        List<ConveyorBeltController> lanes = new List<ConveyorBeltController>();
        // Lanes at local x -1.5, -0.5, 0.5 and 1.5 are one unit apart, matching the level's
        // default laneWidth of 1. Their list order becomes their ids in Awake.
        for (int i = 0; i < 4; i++)
        {
            // At speed 1 with the end at -4, an item placed at y 4 passes the end after 8 s;
            // minItemDistance 1 is the gap that deploy checks require.
            lanes.Add(Add<ConveyorBeltController>(Level.gameObject, "Lane" + i).Set("movementSpeed", 1f).Set("laneEndPositionY", -4f).Set("minItemDistance", 1f));
            lanes[i].transform.localPosition = new Vector3(i - 1.5f, 0);
        }
        Level.Get("levelData").Set("currentBucketId", 2);
        // Only the types built by ItemPrefabs get a pool, so only they can be put on a lane.
        Level.Set("conveyorBeltControllers", lanes).Set("projectileGenerator", Generator).Set("conveyorBeltItemPrefabs", ItemPrefabs());

        // The Player, Character and Level chain must be wired, because SpawnerProjectile finds the
        // level through PlayerManager.
        MainLogicController mainLogic = Add<MainLogicController>(scene, "MainLogic").Set("levelController", Level);
        Add<GameStateManager>(scene, "GameState").Set("currentLogicController", mainLogic);
        Add<PlayerManager>(scene, "Player").Set("characterController", Add<CharacterController>(scene, "Character").Set("levelController", Level));

        scene.SetActive(true);
    }

    /// <summary>
    /// Fires a paint projectile up a lane from where the player stands.
    /// </summary>
    public ProjectileController Fire(int laneId)
    {
        // laneId indexes the level's list, so it must be 0 to 3 here. The shot starts at the
        // lane's world x and at y -3, one unit above the lane end.
        float x = Level.GetConveyorBeltControllers()[laneId].transform.position.x;
        return Generator.SpawnProjectile(new Vector3(x, -3), Vector3.up, 10, 1);
    }

    /// <summary>
    /// The level keys one pool by each entry's type, so each type appears once; RainbowWeapon and
    /// Slowdown are left out.
    /// </summary>
    private List<ConveyorBeltItem> ItemPrefabs()
    {
        LaneChangerToyController laneChanger = Toy<LaneChangerToyController>(ConveyorBeltItemType.LaneChangerToy, 2);
        laneChanger.Set("toyGo", Child(laneChanger.gameObject, "Toy")).Set("shadowSpriteRenderer", Add<SpriteRenderer>(laneChanger.gameObject, "Shadow"))
            .Set("laneSwitchCooldown", 1.5f).Set("laneSwitchAnimationLength", 0.5f).Set("jumpHeight", 0.5f)
            .Set("laneSwitchMovementXac", Curve(0, 0.5f, 1)).Set("laneSwitchMovementYac", Curve(0, 0.5f, 1))
            .Set("jumpScaleXac", Curve(1, 1.2f, 1)).Set("jumpScaleYac", Curve(1, 0.8f, 1))
            .Set("shadowOffsetYac", Curve(0, -0.3f, 0)).Set("shadowScaleAc", Curve(1, 0.6f, 1));

        ShootingToyController shooting = Toy<ShootingToyController>(ConveyorBeltItemType.ShootingToy, 3);
        Transform bone = Child(shooting.gameObject, "Bone").transform;
        bone.localPosition = new Vector3(0, -0.5f);
        shooting.Set("boneSpawnPosition", bone).Set("shootingCooldown", 2f).Set("StartShootingOffset", 0.5f).Set("projectileSpeed", 3f).Set("freezeTime", 1f);
        // Maps the Shoot animation event to the method name SpawnProjectileFromAnimation on the
        // Animator that Toy added.
        shooting.GetComponent<Animator>().animationEvents["Shoot"] = "SpawnProjectileFromAnimation";

        // With animationSpeed 2, a spawner's flight lasts 0.5 s.
        GameObject spawner = Prefab("Spawner");
        spawner.AddComponent<SpriteRenderer>();
        SplitterToyController splitter = Toy<SplitterToyController>(ConveyorBeltItemType.SplitterToy, 2)
            .Set("spawnerProjectilePrefab", spawner.AddComponent<SpawnerProjectile>().Set("animationSpeed", 2f));

        return new List<ConveyorBeltItem>
        {
            Toy<ToyController>(ConveyorBeltItemType.BasicToy, 3),
            Toy<HidingToyController>(ConveyorBeltItemType.HidingToy, 2).Set("revealAnimationCooldown", 1f),
            laneChanger,
            shooting,
            splitter,
            Toy<ToyController>(ConveyorBeltItemType.SplitterSmallToy, 1),
            Item<DummyToyController>(ConveyorBeltItemType.Dummy).Set("ignoreCollisions", true),
            Item<ConveyorBeltItem>(ConveyorBeltItemType.TankProjectile),
            Item<ConveyorBeltItem>(ConveyorBeltItemType.RainbowBomb)
        };
    }

    /// <summary>
    /// Builds on Item: a two-texture material, per-toy copies of the skin lists, bounds over the
    /// one renderer, an animator, hit points and the coin sprite.
    /// </summary>
    private T Toy<T>(ConveyorBeltItemType type, float hp) where T : ToyController
    {
        T toy = Item<T>(type);
        SpriteRenderer spriteRenderer = toy.GetComponent<SpriteRenderer>();
        spriteRenderer.sharedMaterial = new Material("_ColorTex", "_Edge");

        object toyVariations = toy.Get("toyVariations");
        // Each toy gets new lists that hold the shared textures and sprites, so one toy's list
        // does not alias another's or the scene arrays.
        toyVariations.Set("toyColorVariations", new List<Texture2D>(SkinTextures));
        toyVariations.AddElement("toyWhiteVariations").Set("spriteRenderer", spriteRenderer).Set("sprites", new List<Sprite>(SkinSprites));

        // RendererBounds.Refresh starts from renderers[0], so this array must hold at least one
        // renderer.
        return toy.Set("rendererBounds", toy.gameObject.AddComponent<RendererBounds>().Set("renderers", new Renderer[] { spriteRenderer }))
            .Set("animator", toy.gameObject.AddComponent<Animator>())
            .Set("hp", hp)
            .Set("coinRewardSprite", CoinSprite);
    }

    private static T Item<T>(ConveyorBeltItemType type) where T : ConveyorBeltItem
    {
        GameObject item = Prefab(type.ToString());
        BoxCollider2D itemCollider = item.AddComponent<BoxCollider2D>();
        itemCollider.size = new Vector2(0.8f, 0.8f);
        // The SpriteRenderer is added before T, so Toy's GetComponent finds it.
        item.AddComponent<SpriteRenderer>();
        // itemCollider2D is the collider that OnSpawn enables and registers in the collision map.
        return item.AddComponent<T>().Set("conveyorBeltItemType", type).Set("itemCollider2D", itemCollider);
    }

    /// <summary>
    /// Keys sit at times 0, 0.5 and 1, so Curve(1, 1.2f, 1) swells to 1.2 halfway and returns to 1.
    /// </summary>
    private static AnimationCurve Curve(float start, float middle, float end)
    {
        return new AnimationCurve(new Keyframe(0, start), new Keyframe(0.5f, middle), new Keyframe(1, end));
    }

    /// <summary>
    /// A prefab is an inactive object: it is copied, never awoken or updated itself.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // With worldPositionStays false, the child keeps a local position of zero and sits on its
        // parent.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    private static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }
}
