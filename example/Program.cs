// Runs every job of the project once, as the host program would, and prints what came back.
using System;
using System.Linq;
using TellaDor.Services;
using TellaDor.Services.Audio;
using UnityEngine;
using Zenject;

public static class Program
{
    public static void Main()
    {
        // Each root builds its own Scene, so the two installer descriptions come from independent
        // containers.
        foreach (var root in new[] { "ST", "SIM" })
            Console.WriteLine($"VehicleAdditionalComponentsInstaller ({root}): {InstallerJob.Describe(new Scene(root))}");
        ExerciseFlowJobs.Run();
        InfractionJobs.Run();
        LightsJobs.Run();
        TrafficJobs.Run();
    }
}

public static class InstallerJob
{
    public static string Describe(Scene scene)
    {
        var initializables = scene.Container.ResolveAll<IInitializable>();
        var lights = scene.Resolve<IVehicleLightsController>();
        var soundsOwner = new GameObject("Car");
        var sounds = scene.Resolve<IFactory<GameObject, bool, VehicleSounds>>().Create(soundsOwner, true);
        // Reports the type of each IInitializable, and whether the resolved lights controller is
        // one of them. It also reports whether the audio and scene services resolve to one object,
        // and whether the component the factory returned is the one attached to the given owner.
        return $"initializables [{string.Join(", ", initializables.Select(i => i.GetType().Name))}]; " +
               $"lights controller shared: {initializables.Contains(lights as IInitializable)}; " +
               $"scene audio shared: {ReferenceEquals(scene.Resolve<ISceneAudioService>(), scene.Resolve<ISceneService>())}; " +
               $"VehicleSounds on {sounds.gameObject.name}: {soundsOwner.GetComponent<VehicleSounds>() == sounds}";
    }
}
