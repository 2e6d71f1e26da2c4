// Runs the Traffic jobs once and prints what came back.
using System;
using System.Linq;
using TellaDor.Services;
using TellaDor.Services.EnvironmentService;
using UnityEngine;
using VehicleFactory;
using static TellaDor.Services.EnvironmentService.EnvironmentParams;

public static class TrafficJobs
{
    public static void Run()
    {
        var scene = new Scene();
        // Only the AI and the dust system are kept; the first scene has no use for the emitter
        // itself.
        var (_, ai, dust) = Car(scene);
        var env = (SceneEnvironmentService)scene.Resolve<IEnvironmentService>();
        // Sets the speed, steps one frame so the emitter's Update can react, and prints emission
        // and startSpeed.
        void Show(string when, float speed)
        {
            ai.CarSpeed = speed;
            Scene.Frames(1);
            Console.WriteLine($"TrafficParticleEmmiter (Gravel, {when}, speed {speed}): emission {dust.emission.enabled}, startSpeed {dust.startSpeed}");
        }
        // The speeds run up to 60, the maxSpeed that Car gives the car.
        foreach (var speed in new[] { 3f, 5f, 30f, 60f })
            Show("DAY SUNNY", speed);
        env.SetEnvironment(new EnvironmentConfiguration { CurrentDaytime = TDaytime.NIGHT });
        Show("NIGHT", 60);
        // An empty configuration switches back, as the "DAY SUNNY again" label assumes.
        env.SetEnvironment(new EnvironmentConfiguration());
        Show("DAY SUNNY again", 30);
        // Builds a second scene with Asphalt ground. other == null uses the UnityEngine ==
        // operator, which is also true for an object already destroyed.
        var (other, otherAi, otherDust) = Car(new Scene(ground: "Asphalt"));
        otherAi.CarSpeed = 30;
        Scene.Frames(1);
        Console.WriteLine($"TrafficParticleEmmiter (Asphalt, speed 30): destroyed {other == null}, emission {otherDust.emission.enabled}");

        var pieces = new TrafficPieces(Piece("Root"), Piece("Physics"), Piece("Model"));
        var all = new[] { pieces.RootPrefab, pieces.PhysicsPrefab, pieces.Model3DPrefab };
        var calls = 0;
        pieces.Setup(scene.Resolve<IGameObjectCreationService>(), loaded =>
            Console.WriteLine($"TrafficVehiclePieceCollection: callback {++calls} with {all.Count(p => p.Spawned)}/3 pieces loaded, same collection {loaded == pieces}"));
        Console.WriteLine($"TrafficVehiclePieceCollection: after Setup callbacks {calls}, spawned [{string.Join(", ", all.Select(p => p.Spawned.name))}]");
        pieces.Dispose();
        // The casts to bool are false for destroyed objects, which tells the spawned copies apart
        // from the pieces they came from.
        Console.WriteLine($"TrafficVehiclePieceCollection: after Dispose spawned alive [{string.Join(", ", all.Select(p => (bool)p.Spawned))}], pieces alive [{string.Join(", ", all.Select(p => (bool)p))}]");
    }

    /// A traffic car (maxSpeed 60) with a graphics child holding a dust cloud (startSpeed 2) and the emitter, injected and initialized in the scene.
    public static (TrafficParticleEmmiter, JALTALORTrafficAI, ParticleSystem) Car(Scene scene, bool graphics = true)
    {
        var car = new GameObject("TrafficCar");
        car.AddComponent<JALTALORTrafficSimpleCar>().maxSpeed = 60;
        var ai = car.AddComponent<JALTALORTrafficAI>();
        var child = new GameObject("Graphics");
        child.transform.SetParent(car.transform);
        var dust = child.AddComponent<ParticleSystem>();
        // startSpeed 2 is the baseline against which the printed speeds are compared.
        dust.startSpeed = 2;
        // With graphics false, the dust system is never handed to a descriptor.
        if (graphics)
            child.AddComponent<JALTALORTrafficVehicleGraphicsDescriptor>().DustParticleClone = dust;
        var emitter = car.AddComponent<TrafficParticleEmmiter>();
        // Injection comes before InitializeInScene, so whatever is injected is in place when the
        // scene initializes.
        scene.Container.Inject(emitter);
        scene.InitializeInScene();
        return (emitter, ai, dust);
    }

    public static VehiclePiece Piece(string name) => new GameObject(name).AddComponent<VehiclePiece>();
}

/// The pieces Unity's serializer would fill from the asset.
public class TrafficPieces : TrafficVehiclePieceCollection
{
    /// <summary>
    /// Fills the protected prefab fields directly, in place of deserialization.
    /// </summary>
    public TrafficPieces(VehiclePiece root, VehiclePiece physics, VehiclePiece model)
    {
        _rootPrefab = root;
        _physicsPrefab = physics;
        _model3DPrefab = model;
    }
}
