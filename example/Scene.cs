// The host's part: an engine scene with the Zenject scene context built through the project's installers, the
// host stand-ins bound, and PlayMaker Fsms that run the project's actions.
using System.Collections.Generic;
using System.Linq;
using Hosts;
using HutongGames.PlayMaker;
using TellaDor.Configuration;
using TellaDor.Services;
using TellaDor.Services.Audio;
using TellaDor.Services.Interop;
using TellaDor.Services.SceneryService;
using UnityEngine;
using VehicleDynamics;
using VehicleFactory;
using Zenject;

/// <summary>
/// Builds one Zenject container holding the project's services and the host objects behind them.
/// The constructor fills the configuration, binds the hosts, runs both installers on the same
/// container and then initializes every IInitializable. Callers resolve services, trigger the
/// orchestrator through InitializeInScene, run PlayMaker actions with Enter and read what an Fsm
/// sent with Sent.
/// </summary>
public class Scene
{
    public readonly DiContainer Container = new DiContainer();
    public readonly ProductConfiguration Configuration = ScriptableObject.CreateInstance<ProductConfiguration>();
    public readonly InteropHost Interop = new InteropHost();
    public readonly VehicleSimulation Vehicles = new VehicleSimulation();
    public readonly CabinInput Input = new CabinInput();

    public Scene(string productRoot = "SIM", string ground = "Gravel")
    {
        Configuration.ProductModel.ProductRoot = productRoot;
        // Exercise "A" is listed and given a template with an empty parameter array, so a lookup
        // of the listed name in ExerciseTemplatesDB finds an entry.
        Configuration.ProductExercises.Add("A");
        Configuration.ExerciseTemplatesDB["A"] = new ExerciseTemplate { parameters = new ExerciseParameter[0] };
        var scenery = ScriptableObject.CreateInstance<BasicScenerySetting>();
        // The ground argument only names a new PhysicMaterial; this is the only
        // BasicScenerySetting in settings, so GetSetting returns it.
        scenery.allowedGrounds = new[] { new PhysicMaterial(ground) };
        Configuration.settings.Add(scenery);

        // These are bound by instance, so every resolve of these interfaces returns the same host
        // object, and VehicleSimulation answers both vehicle interfaces.
        Container.Bind<IInteropService>().FromInstance(Interop);
        Container.Bind<IVehicleService>().FromInstance(Vehicles);
        Container.Bind<IVehicleFactoryService>().FromInstance(Vehicles);
        Container.Bind<IInputService>().FromInstance(Input);

        var services = new GameObject("SceneContext").AddComponent<ServicesInstaller>();
        services.configuration = Configuration;
        // Injection has to come before InstallBindings because it fills the installer's injected
        // Container, which the bindings are added to.
        Container.Inject(services);
        services.InstallBindings();

        var vehicleComponents = new GameObject("VehicleComponents").AddComponent<VehicleAdditionalComponentsInstaller>();
        var wipers = Prefab<VehicleWiperManager>("Wipers");
        wipers.AddComponent<VehicleWiperManagerAnimation>();
        vehicleComponents.settings = new VehicleAdditionalComponentsInstaller.Settings
        {
            lightController = Prefab<VehicleLightsController>("Lights"),
            wiperManager = wipers,
            sceneAudio = Prefab<SceneAudioService>("SceneAudio")
        };
        vehicleComponents.physicsManager = Prefab<NetworkPhysicsManager>("NetworkPhysics");
        Container.Inject(vehicleComponents);
        vehicleComponents.InstallBindings();

        // This runs after both installers so that IInitializable bindings from either are
        // included, and each resolved object gets Initialize once.
        foreach (var initializable in Container.ResolveAll<IInitializable>())
            initializable.Initialize();
    }

    private static GameObject Prefab<T>(string name) where T : Component, new()
    {
        var prefab = new GameObject(name);
        prefab.AddComponent<T>();
        return prefab;
    }

    public T Resolve<T>() => Container.Resolve<T>();

    public void InitializeInScene() => Resolve<IOrchestrator>().InitializeInScene();

    /// Injects the actions and enters them as one state of a new Fsm owned by owner.
    public Fsm Enter(GameObject owner, params FsmStateAction[] actions)
    {
        var fsm = new Fsm { Owner = owner ?? new GameObject("Fsm") };
        // The actions are injected before fsm.Enter because OnEnter may run an operation that
        // needs the injected services straight away.
        foreach (var action in actions)
            Container.Inject(action);
        fsm.Enter(actions);
        return fsm;
    }

    /// <summary>
    /// A null event adds an empty entry, so events A, null and B give "A,,B".
    /// </summary>
    public static string Sent(Fsm fsm) => string.Join(",", fsm.SentEvents.Select(e => e?.Name));

    public static void Frames(int count, float deltaTime = 0.1f)
    {
        for (var i = 0; i < count; i++)
            Frame.Step(deltaTime);
    }
}
