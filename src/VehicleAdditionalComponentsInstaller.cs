/*
 * Registers vehicle services with the Zenject container when it asks this installer for bindings.
 * InstallBindings runs five install steps in a fixed order, and each binds one single instance per
 * registration. Most of them are built from prefab references held in the serialized settings and
 * physicsManager fields, which must be assigned before binding runs. Which wiper manager is bound
 * depends on the injected configuration.
 */
#region

using System;
using TellaDor.Configuration;
using TellaDor.Services;
using TellaDor.Services.Audio;
using UnityEngine;
using Zenject;

#endregion

public class VehicleAdditionalComponentsInstaller : MonoInstaller
{
  #region Private Members

  [Inject]
  private IContextService _contextService;

  [Inject]
  private IConfiguration _configuration;

  #endregion


  #region Install

  public override void InstallBindings()
  {
    InstallLights();
    InstallInteriorManager();
    InstallWiperManager();
    InstallNetPhysicsManager();
    InstallSceneAudio();
  }

  #endregion


  #region Private Members

  private void InstallSceneAudio()
  {
    // SceneAudioService is registered under two interfaces, both from the same sceneAudio prefab.
    Container.Bind<ISceneAudioService>().To<SceneAudioService>().FromPrefab(settings.sceneAudio).AsSingle();
    Container.Bind<ISceneService>().To<SceneAudioService>().FromPrefab(settings.sceneAudio).AsSingle();

    // VehicleSounds are built on demand from a GameObject and a bool, through VehicleSoundsFactory
    // rather than straight from the container.
    Container.BindIFactory<GameObject, bool, VehicleSounds>().FromFactory<VehicleSoundsFactory>();
  }

  private void InstallLights()
  {
    Container.Bind<IVehicleLightsController>().To<VehicleLightsController>().FromPrefab(settings.lightController)
             .AsSingle();
    // The extra IInitializable binding lets Zenject call the lights controller's Initialize after
    // the container is built.
    Container.Bind<IInitializable>().To<VehicleLightsController>().FromPrefab(settings.lightController).AsSingle();
  }

  private void InstallInteriorManager()
  {
    // Binds every interface VehicleInteriorManager implements, and builds it without a prefab.
    Container.BindAllInterfaces<VehicleInteriorManager>().To<VehicleInteriorManager>().AsSingle();
  }

  private void InstallWiperManager()
  {
    // Product root "ST" picks the animation-based wiper manager. Any other value gets
    // VehicleWiperManager. Both use the same wiperManager prefab, and the return keeps only one
    // wiper binding.
    if (_configuration.ProductModel.ProductRoot == "ST")
    {
      Container.BindAllInterfaces<VehicleWiperManagerAnimation>().To<VehicleWiperManagerAnimation>()
               .FromPrefab(settings.wiperManager).AsSingle();
      return;
    }

    Container.BindAllInterfaces<VehicleWiperManager>().To<VehicleWiperManager>().FromPrefab(settings.wiperManager)
             .AsSingle();
  }

  private void InstallNetPhysicsManager()
  {
    Container.Bind<NetworkPhysicsManager>().To<NetworkPhysicsManager>().FromPrefab(physicsManager).AsSingle();
    Container.Bind<IInitializable>().To<NetworkPhysicsManager>().FromPrefab(physicsManager).AsSingle();
  }

  #endregion


  #region Types

  /// <summary>
  /// Serializable so Unity can show and store these prefab references in the inspector.
  /// </summary>
  [Serializable]
  public class Settings
  {
    #region Public Members

    public GameObject lightController;
    public GameObject audioService;
    public GameObject wiperManager;
    public GameObject sceneAudio;
    #endregion
  }

  #endregion


  #region Public

  /// <summary>
  /// Assigned in the inspector. Both network physics bindings are built from this prefab.
  /// </summary>
  public GameObject physicsManager;

  public Settings settings;

  #endregion
}
