using UnityEngine;

using Zenject;

using TellaDor.Services;
using TellaDor.Services.EnvironmentService;
using TellaDor.Services.SceneryService;
using TellaDor.Configuration;

/// <summary>
/// this management is implemented in the JALTALORTrafficSimpleCar class but with the small emmition values we need in SIM3
/// we cannot be able to see anything
///
/// we have to manage it specifically
/// </summary>

public class TrafficParticleEmmiter : MonoBehaviour, IInitializeInScene, IFinalizeInExercise
{
    IEnvironmentService _environmentService;

    private ITrafficService _trafficService;
    private IConfiguration _configuration;

    private ParticleSystem _dustCloud;
    private JALTALORTrafficAI _trafficAI;
    private JALTALORTrafficSimpleCar _simplecar;
    ParticleSystem.EmissionModule emitter;

    private float _initialSpeed;

    private bool _emissionAuthorized = false;
    private ParticleSystem.EmissionModule _emitter;

    // Zenject
    [Inject]
    void Resolve(IOrchestrator orchestrator, IEnvironmentService environmentService, IConfiguration configuration)
    {
        SubscribeToFlow(orchestrator);
        _environmentService = environmentService;
        _configuration = configuration;
    }


    public void SubscribeToFlow(IOrchestrator orchestrator)
    {
        orchestrator.SubscribeInitializeInScene(this);
        orchestrator.SubscribeFinalizeInExercise(this);
    }

    public void InitializeInScene()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // component destroyed before this call does nothing.
        if (this == null)
            return;

        RetrieveCarComponents();
        // CheckFloor applies the environment state, which writes to _emitter, so the components
        // must be retrieved first.
        CheckFloor();

        _environmentService.OnEnvConfiguration += OnEnvironmentConfiguration;
    }

    public void FinalizeInExercise()
    {
        _environmentService.OnEnvConfiguration -= OnEnvironmentConfiguration;
    }

    void RetrieveCarComponents()
    {

        _simplecar = GetComponent<JALTALORTrafficSimpleCar>();
        _trafficAI = GetComponent<JALTALORTrafficAI>();

        // Controlamos si la instancia auxiliar de este vehiculo tiene el particle emitter
        JALTALORTrafficVehicleGraphicsDescriptor graphic = GetComponentInChildren<JALTALORTrafficVehicleGraphicsDescriptor>();

        if (graphic != null)
        {
            _dustCloud = graphic.DustParticleClone;

            if (ObjectUtil.IsNotNull(_dustCloud))
            {
                _dustCloud.gameObject.SetActive(true);
                _emitter = _dustCloud.emission;
                // Emission starts off; only Update turns it on, once emission is authorized and
                // the car is fast enough.
                _emitter.enabled = false;
                // Reference value that Update scales by the car's speed.
                _initialSpeed = _dustCloud.startSpeed;
            }
        }
        else
            Destroy(this);


    }

    void CheckFloor()
    {
        // Only the first allowed ground is checked, and its name must be exactly "Gravel".
        PhysicMaterial ground = _configuration.GetSetting<BasicScenerySetting>().allowedGrounds[0];


        if (ground.name != "Gravel")
            Destroy(this);
        else
        {     // MOST OF ALL DEALERS YOU GOT SIMPLECAR REFERENCE AT INITIALIZE IN SCENE
             // SO WE CAN SET UP BOTH METHODS TOGHETER HERE
            OnEnvironmentConfiguration(_environmentService.EnvironmentConfig);
        }
    }


    public void Initialize()
    {
        this.enabled = true;
    }
    // Update is called once per frame
    void Update()
    {// we put this condition to avoid call it when it is not needed
        if (!_emissionAuthorized || ObjectUtil.IsNull(_dustCloud))
            return;

        // At 5 or below, the car is treated as stopped and raises no dust.
        if (_trafficAI.CarSpeed > 5f)
        {

            // Scales with speed: initial 2, CarSpeed 30, maxSpeed 60 gives 1. At maxSpeed the
            // value equals the initial one.
            _dustCloud.startSpeed = _initialSpeed * _trafficAI.CarSpeed / _simplecar.maxSpeed;
            _emitter.enabled = true;
        }
        else
            _emitter.enabled = false;
    }


    void OnEnvironmentConfiguration(IEnvironmentConfiguration environmentConfiguration)
    {

        // Dust is raised only in sunny daytime.
        if (environmentConfiguration.CurrentDaytime == EnvironmentParams.TDaytime.DAY && environmentConfiguration.CurrentWeather == EnvironmentParams.TWeather.SUNNY)
        {
            _emissionAuthorized = true;
        }
        else
        {
            _emissionAuthorized = false;
            // Update returns early while emission is unauthorized, so the emitter must be switched
            // off here or it would stay on. Without a dust cloud there is no emitter to switch.
            if (ObjectUtil.IsNotNull(_dustCloud))
                _emitter.enabled = false;
        }



    }
}
