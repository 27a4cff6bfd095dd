using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NordeTix;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Type = NordeTix.ConveyorBeltItemType;

// Every test builds its own scene in the engine stand-in's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets a fresh scene.
    /// </summary>
    protected readonly GameScene scene = new GameScene();

    protected T Put<T>(int laneId, Type type, float y) where T : ConveyorBeltItem
    {
        return (T)scene.Level.PutItemOnLane(laneId, type, y);
    }

    protected List<ConveyorBeltItem> Lane(int laneId)
    {
        return scene.Level.GetConveyorBeltControllers()[laneId].ConveyorBeltItems;
    }

    protected static bool Triggered(Component toy, string trigger)
    {
        return toy.GetComponent<Animator>().GetBool(trigger);
    }
}

public class ProjectileTests : SceneTest
{
    [Fact]
    public void PaintHitDamagesTheToyOnceAndSplashesInItsColour()
    {
        ToyController toy = Put<ToyController>(1, Type.BasicToy, 2);
        List<ConveyorBeltItem> hits = new List<ConveyorBeltItem>();
        scene.Events.OnPaintballProjectileToyCollision += (projectile, item) => hits.Add(item);
        ProjectileController shot = scene.Fire(1);
        // 0.6 s is enough for the shot from y -3 to reach the toy at y 2.
        EngineLoop.Run(0.6f);

        Assert.Equal(new ConveyorBeltItem[] { toy }, hits);
        Assert.Equal(toy.Hp - 1, toy.CurrentHp);
        Assert.False(shot.gameObject.activeSelf);
        Assert.True(scene.Audio.ToySplash.isPlaying);
        BasicVisualEffect effect = Assert.Single(Object.FindObjectsOfType<BasicVisualEffect>());
        Assert.Equal(shot.transform.position, effect.transform.position);
        Assert.Equal(shot.SplashColor, effect.GetParticleSystems()[0].main.startColor);

        // A second later the splash effect has ended and is gone.
        EngineLoop.Run(1);
        Assert.Empty(Object.FindObjectsOfType<BasicVisualEffect>());
    }

    [Fact]
    public void AProjectileDamagesOneItemAndPassesIgnoredOnes()
    {
        ToyController first = Put<ToyController>(1, Type.BasicToy, 2);
        ToyController second = Put<ToyController>(1, Type.BasicToy, 2);
        Put<ConveyorBeltItem>(2, Type.Dummy, 2);
        scene.Fire(1);
        ProjectileController past = scene.Fire(2);
        EngineLoop.Run(0.6f);

        // Summed over both toys the damage is 1, so the shot hit only one of them.
        Assert.Equal(1, first.Hp - first.CurrentHp + second.Hp - second.CurrentHp);
        // The dummy ignores collisions, so the lane 2 shot flies on.
        Assert.True(past.gameObject.activeSelf);
    }

    [Fact]
    public void APowerUpHitSplashesWithoutAnEffect()
    {
        Put<ConveyorBeltItem>(1, Type.RainbowBomb, 2);
        scene.Fire(1);
        EngineLoop.Run(0.6f);

        Assert.True(scene.Audio.ToySplash.isPlaying);
        Assert.Empty(Object.FindObjectsOfType<BasicVisualEffect>());
    }

    [Fact]
    public void ProjectilesCycleTheirVariantsAndLeaveAtTheTop()
    {
        ProjectileController[] shots = { scene.Fire(0), scene.Fire(1), scene.Fire(2), scene.Generator.SpawnProjectile(Vector3.zero, Vector3.up, 10, 1, false) };

        Color[] colours = scene.SplashColors;
        // In a new scene the colour cycle starts at index 1. The fourth shot passes false and
        // takes index 0's colour and sprite instead.
        Assert.Equal(new[] { colours[1], colours[2], colours[0], colours[0] }, shots.Select(s => s.SplashColor));
        Assert.Same(scene.ProjectileSprites[0], shots[3].GetComponent<SpriteRenderer>().sprite);
        // Shots from y -3 are still up at 0.7 s and all gone by 0.8 s, the one fired from y 0 as
        // well.
        EngineLoop.Run(0.7f);
        Assert.True(shots[0].gameObject.activeSelf);
        EngineLoop.Run(0.1f);
        Assert.All(shots, s => Assert.False(s.gameObject.activeSelf));
    }

    [Fact]
    public void ResetReturnsEveryActiveProjectile()
    {
        ProjectileController[] shots = { scene.Fire(0), scene.Fire(1) };
        scene.Generator.Reset();

        Assert.All(shots, s => Assert.False(s.gameObject.activeSelf));
    }

    [Fact]
    public void RefractionScrollsTheOverlay()
    {
        ProjectileController shot = scene.Fire(0);
        EngineLoop.Run(0.1f);

        Vector4 tilingOffset = shot.GetComponent<SpriteRenderer>().material.GetVector(Shader.PropertyToID("_OverlayMainTex_ST"));
        // offsetSpeed 0.5 over 0.1 s scrolls the offset's w by 0.05.
        Assert.Equal(0.05f, tilingOffset.w, 4);
    }

    [Fact]
    public void SplashesDriftWithTheLaneUnderThem()
    {
        // x 0.5 is lane 2's centre, and x 5 is more than half a lane width from every lane.
        VisualEffect overLane = scene.HitEffect.Play(new Vector3(0.5f, 0));
        VisualEffect outside = scene.HitEffect.Play(new Vector3(5, 0));
        EngineLoop.Frame();

        // Over a lane every particle takes the lane's downward speed of 1.
        Assert.Equal(new[] { new Vector3(0, -1) }, Velocities(overLane).Distinct());
        Assert.NotEmpty(Velocities(outside));
        Assert.DoesNotContain(new Vector3(0, -1), Velocities(outside));
    }

    private static IEnumerable<Vector3> Velocities(VisualEffect effect)
    {
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[100];
        return particles.Take(((BasicVisualEffect)effect).GetParticleSystems()[0].GetParticles(particles)).Select(p => p.velocity);
    }

    [Fact]
    public void ThePoolIgnoresASecondPutAndReusesWhatWasPutBack()
    {
        // A pool of one with no parent, made from the hit effect.
        UnityObjectPool<VisualEffect> pool = new UnityObjectPool<VisualEffect>(null, scene.HitEffect, 1);
        VisualEffect pulled = pool.Pull();
        pool.Put(pulled);
        pool.Put(pulled);

        // The second Put was ignored, so the pool held the effect once. The next Pull returns it
        // and the one after makes a new one.
        Assert.Same(pulled, pool.Pull());
        Assert.NotSame(pulled, pool.Pull());
    }
}

public class ToyTests : SceneTest
{
    [Fact]
    public void HitsColourTheToyByWholeHpAndPayACoin()
    {
        ToyController toy = Put<ToyController>(0, Type.BasicToy, 2);
        List<ToyController> destroyed = new List<ToyController>();
        scene.Events.OnToyDestroyed += destroyed.Add;
        toy.OnHit(1.5f, DamageSourceType.PaintballProjectile);
        EngineLoop.Frame();

        // hp 3 with 1.5 left shows 1/3 coloured: the edge sits a third up the 1-unit-high toy.
        Assert.True(Triggered(toy, "ToyHit"));
        float edge = toy.GetComponent<SpriteRenderer>().material.GetFloat(Shader.PropertyToID("_Edge"));
        Assert.Equal(toy.transform.position.y - 0.5f + 1f / 3, edge, 4);
        Assert.Empty(destroyed);

        toy.OnHit(1.5f, DamageSourceType.PaintballProjectile);
        Assert.True(Triggered(toy, "ToyColored"));
        Assert.Equal(new[] { toy }, destroyed);
        SpriteRenderer coin = Assert.Single(Object.FindObjectsOfType<SpriteRenderer>(), r => r.sprite == scene.CoinSprite);
        Assert.Equal(toy.transform.position + Vector3.up * 0.4f, coin.transform.position);
    }

    [Fact]
    public void DeadToysAndToysAboveTheLimitTakeNoDamage()
    {
        ToyController high = Put<ToyController>(0, Type.BasicToy, 6.6f);
        ToyController dead = Put<ToyController>(1, Type.BasicToy, 2);
        high.OnHit(1, DamageSourceType.PaintballProjectile);
        // A hit of 3 on hp 2 leaves 0, not -1, and the later hit changes nothing.
        dead.OnHit(3, DamageSourceType.PaintballProjectile);
        dead.OnHit(1, DamageSourceType.PaintballProjectile);

        Assert.Equal(high.Hp, high.CurrentHp);
        Assert.Equal(0, dead.CurrentHp);
    }

    [Fact]
    public void SkinVariationSetsSpritesAndColourTexture()
    {
        ToyController toy = Put<ToyController>(0, Type.BasicToy, 2);
        toy.SetSkinVariation(1);

        SpriteRenderer spriteRenderer = toy.GetComponent<SpriteRenderer>();
        Assert.Same(scene.SkinSprites[1], spriteRenderer.sprite);
        Assert.Same(scene.SkinTextures[1], spriteRenderer.material.GetTexture("_ColorTex"));
        Assert.Equal(1, toy.CurrentSkinLevelIndex);
    }

    [Fact]
    public void AnEscapedToyCostsALifeWithTheBucketId()
    {
        // At y -3.9 and 1 unit a second, the toy passes the lane end at -4 within 0.2 s.
        ToyController toy = Put<ToyController>(0, Type.BasicToy, -3.9f);
        List<ToyController> escaped = new List<ToyController>();
        scene.Events.OnToyEscaped += escaped.Add;

        Assert.Contains("life_lost bucket_id=2", Log(() => EngineLoop.Run(0.2f)));
        Assert.Equal(new[] { toy }, escaped);
        Assert.True(Triggered(toy, "ToyFall"));
        Assert.Empty(Lane(0));
    }

    [Fact]
    public void AnEscapeWithNoListenerLogsNoLifeLost()
    {
        Put<ToyController>(0, Type.BasicToy, -3.9f);

        // With no OnToyEscaped listener no life_lost line is written, yet the toy still leaves the
        // lane.
        Assert.Equal("", Log(() => EngineLoop.Run(0.2f)));
        Assert.Empty(Lane(0));
    }

    private static string Log(Action run)
    {
        // Swaps Console.Out, where Debug.Log writes, and restores it even when run throws.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    [Fact]
    public void HidingToyOpensAndClosesOnItsCooldown()
    {
        HidingToyController toy = Put<HidingToyController>(0, Type.HidingToy, 2);
        Collider2D itemCollider = toy.GetComponent<Collider2D>();
        // A hiding toy starts closed, with its collider off until it opens.
        Assert.False(itemCollider.enabled);

        // revealAnimationCooldown is 1, so it opens after about a second and closes a second
        // later.
        EngineLoop.Run(1.1f);
        Assert.True(Triggered(toy, "Open"));
        Assert.True(itemCollider.enabled);
        Assert.False(Triggered(toy, "Close"));

        EngineLoop.Run(1);
        Assert.True(Triggered(toy, "Close"));
    }

    [Fact]
    public void ShootingToySpitsOnItsLaneAtTheBoneOnlyBelowFive()
    {
        // This toy has hp 4. The hp 6 toy on lane 2 never spits, so lane 2 keeps only itself.
        ShootingToyController toy = Put<ShootingToyController>(3, Type.ShootingToy, 4);
        Put<ShootingToyController>(2, Type.ShootingToy, 6);
        EngineLoop.Run(0.6f);

        Assert.True(scene.Audio.DynoSpit.isPlaying);
        Assert.True(Triggered(toy, "Shoot"));
        ConveyorBeltItem spit = Assert.Single(Lane(3), i => i.ConveyorBeltItemType == Type.TankProjectile);
        // The bone sits 0.5 below the toy, and the spit appears there.
        Assert.Equal(toy.transform.position.y - 0.5f, spit.transform.position.y, 4);
        Assert.Single(Lane(2));
    }
}

public class LaneTests : SceneTest
{
    [Fact]
    public void LaneChangerJumpsToTheFreeNeighbourAndJoinsIt()
    {
        LaneChangerToyController toy = Put<LaneChangerToyController>(0, Type.LaneChangerToy, 2);
        Transform toyTransform = ((GameObject)toy.Get("toyGo")).transform;
        // laneSwitchCooldown is 1.5, so at 1.6 s the jump is under way. A dummy holds the target
        // lane and the toy is scaled mid-air.
        EngineLoop.Run(1.6f);

        ConveyorBeltItem dummy = Assert.Single(Lane(1));
        Assert.Equal(Type.Dummy, dummy.ConveyorBeltItemType);
        Assert.NotEqual(Vector3.one, toyTransform.localScale);

        // After the 0.5 s jump the toy has joined lane 1 at its x of -0.5, and the dummy is
        // inactive.
        EngineLoop.Run(0.5f);
        Assert.Equal(new ConveyorBeltItem[] { toy }, Lane(1));
        Assert.Empty(Lane(0));
        Assert.False(dummy.gameObject.activeSelf);
        Assert.Equal(-0.5f, toy.transform.position.x);
    }

    [Fact]
    public void ALaneChangerKilledMidJumpLandsAndThenRidesOff()
    {
        LaneChangerToyController toy = Put<LaneChangerToyController>(0, Type.LaneChangerToy, 2);
        EngineLoop.Run(1.6f);
        toy.OnHit(toy.Hp, DamageSourceType.PaintballProjectile);
        EngineLoop.Run(0.5f);
        Assert.Equal(new ConveyorBeltItem[] { toy }, Lane(1));

        // Dead, it rides from y 2 past the lane end at -4 within 6 s at 1 unit a second.
        EngineLoop.Run(6);
        Assert.Empty(Lane(1));
    }

    [Fact]
    public void LaneChangerWithBothNeighboursTakenTriesAgainACooldownLater()
    {
        LaneChangerToyController toy = Put<LaneChangerToyController>(1, Type.LaneChangerToy, 2);
        // Blockers on both neighbours at the toy's own y.
        ConveyorBeltItem[] blockers = { Put<ConveyorBeltItem>(0, Type.TankProjectile, 2), Put<ConveyorBeltItem>(2, Type.TankProjectile, 2) };
        EngineLoop.Run(1.6f);
        Assert.Equal(new ConveyorBeltItem[] { toy }, Lane(1));

        blockers[0].Destroy();
        blockers[1].Destroy();
        // Freed lanes are not taken at once; the toy waits for its next cooldown.
        EngineLoop.Run(0.5f);
        Assert.Empty(Lane(0).Concat(Lane(2)));

        EngineLoop.Run(1);
        Assert.Contains(Lane(0).Concat(Lane(2)), i => i.ConveyorBeltItemType == Type.Dummy);
    }

    [Fact]
    public void LaneChangerOnTheLastLaneLooksOnlyInward()
    {
        // Lane 3 is the last, so lane 2 is its only neighbour.
        Put<LaneChangerToyController>(3, Type.LaneChangerToy, 2);
        EngineLoop.Run(1.6f);

        Assert.Equal(Type.Dummy, Assert.Single(Lane(2)).ConveyorBeltItemType);
    }

    [Fact]
    public void SplitterLandsASmallToyWithItsSkinOnAFreeNeighbour()
    {
        SplitterToyController splitter = Put<SplitterToyController>(0, Type.SplitterToy, 3);
        splitter.SetSkinVariation(1);
        splitter.OnHit(2, DamageSourceType.PaintballProjectile);
        EngineLoop.Run(0.6f);

        ToyController small = (ToyController)Assert.Single(Lane(1));
        Assert.Equal(Type.SplitterSmallToy, small.ConveyorBeltItemType);
        Assert.Equal(1, small.CurrentSkinLevelIndex);
        // Lands level with the splitter, to one decimal.
        Assert.Equal(splitter.transform.position.y, small.transform.position.y, 1);
    }

    [Fact]
    public void SplitterKilledByTheRainbowBombDoesNotSplit()
    {
        Put<SplitterToyController>(0, Type.SplitterToy, 3).OnHit(2, DamageSourceType.RainbowBombPowerUp);
        EngineLoop.Run(0.6f);

        Assert.Empty(Lane(1));
    }

    [Fact]
    public void SplitterWithBothNeighboursTakenLandsOnItsOwnLane()
    {
        SplitterToyController splitter = Put<SplitterToyController>(1, Type.SplitterToy, 3);
        // Both neighbours are blocked at the splitter's y.
        Put<ConveyorBeltItem>(0, Type.TankProjectile, 3);
        Put<ConveyorBeltItem>(2, Type.TankProjectile, 3);
        splitter.OnHit(2, DamageSourceType.PaintballProjectile);
        EngineLoop.Run(0.6f);

        Assert.Contains(Lane(1), i => i.ConveyorBeltItemType == Type.SplitterSmallToy);
    }

    [Fact]
    public void NothingIsDeployedOutsideTheLanes()
    {
        // -1 and 4 fall just outside the lane ids 0 to 3.
        Assert.False(scene.Level.CanDeployConveyorBeltItemOnLane(Type.SplitterSmallToy, -1, 0));
        Assert.False(scene.Level.CanDeployConveyorBeltItemOnLane(Type.SplitterSmallToy, 4, 0));
    }
}
