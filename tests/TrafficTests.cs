/*
 * Drives the traffic dust and vehicle-piece behaviour through the TrafficJobs helpers in a fresh
 * Scene, advancing time with Scene.Frames and reading the particle settings returned as d. Dust
 * tests set a car speed, step a frame, and check emission against speed, daytime, weather and
 * ground name. Piece tests check that TrafficPieces spawns its three prefabs through an
 * IGameObjectCreationService and reports completion exactly once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaDor.Services;
using TellaDor.Services.EnvironmentService;
using UnityEngine;
using Xunit;
using static TellaDor.Services.EnvironmentService.EnvironmentParams;

public class TrafficTests
{
    [Fact]
    public void DustScalesWithSpeedOnGravel()
    {
        var (_, ai, d) = TrafficJobs.Car(new Scene());
        ai.CarSpeed = 30;
        Scene.Frames(1);
        Assert.True(d.emission.enabled);
        // At speed 30 the test expects emission on with a start speed of exactly 1.
        Assert.Equal(1f, d.startSpeed);
    }

    [Theory]
    [InlineData(5)]
    [InlineData(0)]
    public void NoDustAtSpeedFiveOrBelow(float speed)
    {
        var (_, ai, d) = TrafficJobs.Car(new Scene());
        // Dust is switched on first at speed 30 so the assertion proves it turns off; a speed of 5
        // must already count as too slow.
        ai.CarSpeed = 30;
        Scene.Frames(1);
        ai.CarSpeed = speed;
        Scene.Frames(1);
        Assert.False(d.emission.enabled);
    }

    [Theory]
    [InlineData(TDaytime.NIGHT, TWeather.SUNNY)]
    [InlineData(TDaytime.DAY, TWeather.RAIN)]
    public void NightOrRainSwitchesDustOff(TDaytime t, TWeather w)
    {
        var s = new Scene();
        var (_, ai, d) = TrafficJobs.Car(s);
        ai.CarSpeed = 30;
        Scene.Frames(1);
        ((SceneEnvironmentService)s.Resolve<IEnvironmentService>()).SetEnvironment(new EnvironmentConfiguration { CurrentDaytime = t, CurrentWeather = w });
        // Emission must go off as soon as the environment changes, before any further frame, and
        // stay off after one.
        Assert.False(d.emission.enabled);
        Scene.Frames(1);
        Assert.False(d.emission.enabled);
    }

    /// <summary>
    /// Every row expects the car gone after one frame: a ground name other than "Gravel" (lowercase
    /// "gravel" included) with graphics, or "Gravel" without graphics. Emission is expected on
    /// exactly when graphics are off, even with rain set and, in the last row, night at spawn.
    /// </summary>
    [Theory]
    [InlineData("Asphalt", true)]
    [InlineData("gravel", true)]
    [InlineData("Gravel", false)]
    [InlineData("Gravel", false, TDaytime.NIGHT)]
    public void DestroysItselfOffGravelOrWithoutGraphics(string ground, bool graphics, TDaytime t = TDaytime.DAY)
    {
        var s = new Scene(ground: ground);
        var env = (SceneEnvironmentService)s.Resolve<IEnvironmentService>();
        env.SetEnvironment(new EnvironmentConfiguration { CurrentDaytime = t });
        var (e, ai, d) = TrafficJobs.Car(s, graphics);
        env.SetEnvironment(new EnvironmentConfiguration { CurrentWeather = TWeather.RAIN });
        ai.CarSpeed = 30;
        Scene.Frames(1);
        // Unity's overloaded equality reports a destroyed object as null, so this checks
        // destruction.
        Assert.True(e == null);
        Assert.Equal(!graphics, d.emission.enabled);
    }

    [Fact]
    public void SetupSpawnsPiecesAndDisposeDestroysThem()
    {
        var p = new TrafficPieces(TrafficJobs.Piece("R"), TrafficJobs.Piece("P"), TrafficJobs.Piece("M"));
        var got = new List<TrafficVehiclePieceCollection>();
        p.Setup(new Scene().Resolve<IGameObjectCreationService>(), got.Add);
        var all = new[] { p.RootPrefab, p.PhysicsPrefab, p.Model3DPrefab };
        Assert.Equal(new[] { p }, got);
        // The callback must receive this same TrafficPieces once, and each spawned object carries
        // Unity's "(Clone)" suffix.
        Assert.Equal(new[] { "R(Clone)", "P(Clone)", "M(Clone)" }, all.Select(x => x.Spawned.name));
        p.Dispose();
        // After Dispose the spawned instances test false as destroyed, while the prefab objects
        // themselves must still exist.
        Assert.All(all, x => Assert.False(x.Spawned));
        Assert.All(all, x => Assert.True(x));
    }

    /// <summary>
    /// Queues every creation request as an action instead of running it, so the test can complete
    /// the pieces in any order.
    /// </summary>
    class Held : IGameObjectCreationService
    {
        public List<Action> L = new();
        public void CreateGameObject(GameObject g, Action<GameObject> cb) => L.Add(() => cb(UnityEngine.Object.Instantiate(g)));
    }

    [Fact]
    public void CallsBackOnceAfterLastPiece()
    {
        var p = new TrafficPieces(TrafficJobs.Piece("R"), TrafficJobs.Piece("P"), TrafficJobs.Piece("M"));
        var h = new Held();
        var n = 0;
        p.Setup(h, _ => n++);
        // Completing pieces 2 and then 0 must not fire the callback; only the last outstanding
        // piece, 1, fires it, and exactly once.
        foreach (var i in new[] { 2, 0 })
        {
            h.L[i]();
            Assert.Equal(0, n);
        }
        h.L[1]();
        Assert.Equal(1, n);
    }
}
