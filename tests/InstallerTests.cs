/*
 * Builds the dependency container for a product root and checks what the installer binds: the
 * initializable vehicle components in order, the wiper manager variant chosen by the root, shared
 * service instances, and a VehicleSounds factory. Tests run one at a time because the engine scene
 * and clock are process-wide.
 */
using System.Linq;
using TellaDor.Services;
using TellaDor.Services.Audio;
using UnityEngine;
using Xunit;
using Zenject;

// The engine stand-in keeps one scene and one clock for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class InstallerTests
{
    /// <summary>
    /// The "ST" root expects the animated wiper manager and "SIM" the plain one.
    /// </summary>
    [Theory]
    [InlineData("ST", typeof(VehicleWiperManagerAnimation))]
    [InlineData("SIM", typeof(VehicleWiperManager))]
    public void InstallerBindsVehicleComponents(string productRoot, System.Type wiperManager)
    {
        var scene = new Scene(productRoot);
        var initializables = scene.Container.ResolveAll<IInitializable>();

        Assert.Equal(new[] { typeof(VehicleLightsController), typeof(VehicleInteriorManager), wiperManager, typeof(NetworkPhysicsManager) },
            initializables.Select(i => i.GetType()));
        // The lights controller interface resolves to the same instance listed first among the
        // initializables.
        Assert.Same(scene.Resolve<IVehicleLightsController>(), initializables[0]);
        // One object serves both the audio and the general scene service.
        Assert.Same(scene.Resolve<ISceneAudioService>(), scene.Resolve<ISceneService>());
        var car = new GameObject("Car");
        // The factory adds the component to the given object rather than creating a new one.
        var sounds = scene.Resolve<IFactory<GameObject, bool, VehicleSounds>>().Create(car, false);
        Assert.Same(car.GetComponent<VehicleSounds>(), sounds);
    }
}
