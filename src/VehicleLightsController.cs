/*
 * Builds and runs the lights of the player's main vehicle and any trailers it pulls. Start-up runs
 * in a fixed order: an injected init hook registers with the orchestrator, InitializeInScene waits
 * until the vehicle service is ready, and InitializeLights then creates the light prefabs, fills a
 * table keyed by LightID, and places rotary and handlebar lights. Each table entry pairs an
 * on-condition with a set method. Update polls every entry once per frame. Blinkers, warnings and
 * emergency lights run as coroutines stored per LightID, and a rotary input button drives the
 * rotating-light animator directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaDor.Services;
using VehicleDynamics;
using VehicleFactory;
using Zenject;

public class VehicleLightsController : UnityEngine.MonoBehaviour, IVehicleLightsController, IInitializable, IInitializeInScene
{
    [Inject] private IVehicleFactoryService vehicleFactoryService;
    [Inject] private ICoroutineService coroutineService;
    [Inject] private IVehicleService vehicleService;
    [Inject] private IInputService inputService;

    /// <summary>
    /// Holds the main vehicle's input and, when trailers exist, the last trailer's input; IsBraking
    /// checks all of them.
    /// </summary>
    private List<IVehicleInput> vehicleInputs = new List<IVehicleInput>();

    private IVehicle vehicleQuery;

    private IVehicle lastTrailerQuery;
    private IGearbox gearboxMainVehicle;
    private IVehicleBrakes brakesMainVehicle;
    private IIgnitionController ignitionMainVehicle;
    private const string AnimationBoolName = "Rotate";

    private List<VehicleLightsDescriptor> descriptors = new List<VehicleLightsDescriptor>();
    private Dictionary<LightID, VehicleLight> lights = new Dictionary<LightID, VehicleLight>();
    /// <summary>
    /// At most one running blink coroutine per light; SetBlinker, SetWarnings and StopBlink add and
    /// remove entries so the key shows whether that light is blinking now.
    /// </summary>
    private Dictionary<LightID, System.Collections.Generic.IEnumerator<float>> blinkCoroutines = new Dictionary<LightID, System.Collections.Generic.IEnumerator<float>>();
    public bool IsReady { get; private set; }

    public event Action OnReady;
    
    /// <summary>
    /// Fixed set of light identities whose number is handed to the input service as the button to
    /// poll. The constructor is private, so the static fields are the only instances.
    /// </summary>
    public class LightID
    {
        public static LightID SideLight = new LightID(8);
        public static LightID DippedBeam = new LightID(9);
        public static LightID FullBeam = new LightID(10);
        public static LightID FrontFog = new LightID(13);
        public static LightID RearFog = new LightID(14);
        public static LightID LeftBlinker = new LightID(11);
        public static LightID RightBlinker = new LightID(12);
        public static LightID Warning = new LightID(7);
        public static LightID Brake = new LightID(0);
        public static LightID RearGear = new LightID(53);
        public static LightID Emergency = new LightID(247);
        public static LightID Rotary = new LightID(248);
        public static LightID LightBurst = new LightID(267);
        public static LightID FrontWorkLight = new LightID(274);
        /// <summary>
        /// Shares its number with FrontWorkLight but is a separate instance, so the two are still
        /// different dictionary keys because Equals compares references.
        /// </summary>
        public static LightID BackWorkLight = new LightID(274);

        private int inputAction;

        private LightID(int inputAction)
        {
            this.inputAction = inputAction;
        }

        public int InputAction
        {
            get { return inputAction; }
            set { inputAction = value; }
        }

        /// <summary>
        /// Falls back to reference equality after the type check, so two IDs are equal only if they
        /// are the same static instance. Matching numbers only put them in the same hash bucket.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            if (!(obj is LightID))
                return false;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return inputAction;
        }
    }

    #region Service Init

    public void Initialize()
    {
    }

    /// <summary>
    /// Zenject calls this after injection; it only registers with the orchestrator, and the real
    /// setup waits for InitializeInScene.
    /// </summary>
    [Inject]
    private void Init(IOrchestrator o)
    {
        SubscribeToFlow(o);
    }

    #endregion

    private void SubscribeToInput()
    {
        inputService.SubscribeButtonPressed(OnRotaryInputPressed, RotaryActionName);
        inputService.SubscribeButtonReleased(OnRotaryInputReleased, RotaryActionName);
    }

    private void OnRotaryInputPressed(InputEventData obj)
    {
        AnimateRotatingLights(true);
    }
    private void OnRotaryInputReleased(InputEventData obj)
    {
        AnimateRotatingLights(false);
    }

    /// <summary>
    /// Takes a null service when called directly and the ready service when raised by
    /// OnServiceReady. In the event case it unsubscribes itself so setup runs once. Order matters:
    /// prefabs must exist before InitLights reads descriptors, and InitLights must fill the table
    /// before PositionRotatingLights checks it for a Rotary entry.
    /// </summary>
    private void InitializeLights(IService service)
    {
        if(ObjectUtil.IsNotNull(service))
            vehicleService.OnServiceReady -= InitializeLights;

        // Each completed spawn re-syncs the rotating-light animation with the current rotary
        // input.
        vehicleService.OnCompletedSpawn += OnSpawn;
        
        vehicleQuery = vehicleService.MainVehicle.Dynamics;
        // The main vehicle's input always goes in first; InstantiateLightsPrefabs may append the
        // last trailer's input afterwards.
        vehicleInputs.Add(vehicleQuery.GetInteriorComponent<IVehicleInput>());
        gearboxMainVehicle = vehicleQuery.GetInteriorComponent<IGearbox>();
        ignitionMainVehicle = vehicleQuery.GetInteriorComponent<IIgnitionController>();
        brakesMainVehicle = vehicleQuery.GetInteriorComponent<IVehicleBrakes>();

        InstantiateLightsPrefabs();
        InitLights();
        PositionRotatingLights();
        PositionHandlebarLights();
        
        SubscribeToInput();
        
        IsReady = true;
        OnReady?.Invoke();
    }

    private void OnSpawn()
    {
        CheckInputAndRotatingLightStatus();
    }


    /// <summary>
    /// Descriptor for the main vehicle's lights and always descriptors[0], so its BlinkTime sets
    /// the timing for every blink. Rotary, handlebar and CheckAndAdd work on this descriptor only.
    /// </summary>
    private VehicleLightsDescriptor vehicleLights;

    /// <summary>
    /// Creates a light prefab for the main vehicle, then one per trailer, and parents each to its
    /// vehicle. Trailer factories are indexed by the same position as trailers. A trailer whose
    /// factory returns null is skipped, but the last trailer's input is still added for braking.
    /// </summary>
    private void InstantiateLightsPrefabs()
    {
        descriptors = new List<VehicleLightsDescriptor>();
        vehicleLights = vehicleFactoryService.MotorVehicleFactory.InstantiateLights();

        vehicleService.MainVehicle.AddChild(vehicleLights.transform);
        descriptors.Add(vehicleLights);

        int lenght = vehicleService.Trailers.Length;

        if (lenght < 1)
            return;
        for (int i = 0; i < vehicleService.Trailers.Length; i++)
        {
            VehicleLightsDescriptor trailerLights = vehicleFactoryService.TrailerFactories[i].InstantiateLights();
            if (ObjectUtil.IsNotNull(trailerLights))
            {
                vehicleService.Trailers[i].AddChild(trailerLights.transform);
                descriptors.Add(trailerLights);
            }
        }
        // Only the last trailer in the chain feeds vehicleInputs. With three trailers, the entry
        // at index 2 is used.
        lastTrailerQuery = vehicleService.Trailers[lenght-1].Dynamics;
        vehicleInputs.Add( lastTrailerQuery.GetInteriorComponent<IVehicleInput>());
    }

    /// <summary>
    /// Moves each main-vehicle rotating light to its matching container and zeroes its local
    /// position, matching by index. If the container and light counts differ, nothing is moved and
    /// a warning is logged for each non-null container. The animator starts with Rotate false and
    /// is then synced to the rotary input. When the vehicle has no container descriptor, the
    /// animator field stays unset.
    /// </summary>
    private void PositionRotatingLights()
    {
        SelectionRotatingLightContainerDescriptor rotaryContainersDescriptor =
            vehicleService.MainVehicle.GetComponentInVehicle<SelectionRotatingLightContainerDescriptor>();
        if (ObjectUtil.IsNotNull(rotaryContainersDescriptor))
        {
            List<UnityEngine.Transform> containerParents = rotaryContainersDescriptor.selectionRotatingLightContainers;
            for (int i = 0; i < containerParents.Count; i++)
            {
                if (ObjectUtil.IsNull(containerParents[i]))
                {
                    UnityEngine.Debug.LogWarning("Rotary container is missing: " + i);
                    continue;
                }
                if (containerParents.Count != vehicleLights.RotatingLights.Length)
                {
                    UnityEngine.Debug.LogWarning ("VehicleLightsDescriptor" + vehicleLights.RotatingLights.Length + 
                        " lenght and SelectionRotatingLightContainerDescriptor " + containerParents.Count + " length is different.");
                    continue;
                }
                vehicleLights.RotatingLights[i].transform.SetParent(containerParents[i]);
                vehicleLights.RotatingLights[i].transform.localPosition = UnityEngine.Vector3.zero;
            }
            _animator = vehicleService.MainVehicle.GetComponentInVehicle<UnityEngine.Animator>();

            if (_animator)
                _animator.SetBool(AnimationBoolName, false);
            else
            {
                UnityEngine.Debug.LogWarning("Animator is null in " + vehicleService.MainVehicle.Id);
            }
            
                CheckInputAndRotatingLightStatus();
        }
    }

    private  void PositionHandlebarLights()
    {
        // Both lookups are passed as delegates, so VehicleLightsUtils decides whether and when to
        // call them.
        Func<HandlebarDescriptor> handlebarDescriptorFromVehicle = vehicleService.MainVehicle.GetComponentInVehicle<HandlebarDescriptor>;
        Func<HandlebarElementsDescriptor> handlebarElementsDescriptor = vehicleLights.GetComponent<HandlebarElementsDescriptor>;
                
        VehicleLightsUtils.PositionHandlebarLights(handlebarDescriptorFromVehicle, handlebarElementsDescriptor);
                
    }
    
    /// <summary>
    /// Rotary is only in the table when the main vehicle has rotating lights, so the key check
    /// skips vehicles without them instead of letting GetLightStatus throw.
    /// </summary>
    private void CheckInputAndRotatingLightStatus()
    {
        if (lights.ContainsKey(LightID.Rotary))
        {
            bool rotaryInputStatus = GetLightStatus(LightID.Rotary);
            AnimateRotatingLights(rotaryInputStatus);
        }
    }

    /// <summary>
    /// Does nothing when no animator was found, which also covers vehicles whose rotary descriptor
    /// was missing.
    /// </summary>
    private void AnimateRotatingLights(bool status)
    {
        if (_animator != null)
        {
            _animator.SetBool(AnimationBoolName, status);
        }
    }

    /// <summary>
    /// Holds the same number as LightID.Rotary, so pressing and releasing the rotary button drives
    /// the animation in the same frame, separate from the per-frame polling.
    /// </summary>
    private const int RotaryActionName = 248;
    private UnityEngine.Animator _animator;
    /// <summary>
    /// Rebuilds the whole table. Each entry gets a shader property name, the skinned meshes of
    /// every descriptor, an on-condition and a set method, plus the lights gathered from all
    /// descriptors.
    /// </summary>
    private void InitLights()
    {
        List<UnityEngine.SkinnedMeshRenderer> GlobalLightsMaterials = LoadRenderer();

        lights.Clear();
        lights.Add(LightID.SideLight,
            new VehicleLight(LightID.SideLight, "_Position", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.SideLight.InputAction), SetLightsDefaultBehaviour,
                AllLightsOfType(LightID.SideLight)));
        lights.Add(LightID.DippedBeam,
            new VehicleLight(LightID.DippedBeam, "_Dips", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.DippedBeam.InputAction), SetLightsDefaultBehaviour,
                AllLightsOfType(LightID.DippedBeam)));
        lights.Add(LightID.FullBeam,
            new VehicleLight(LightID.FullBeam, "_Beams", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.FullBeam.InputAction), SetLightsDefaultBehaviour,
                AllLightsOfType(LightID.FullBeam)));
        // Uses the full-beam lights and the same shader name as FullBeam, but its own input and
        // the Burst set method.
        lights.Add(LightID.LightBurst,
            new VehicleLight(LightID.LightBurst, "_Beams", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.LightBurst.InputAction), SetLightBurst,
                AllLightsOfType(LightID.FullBeam)));
        lights.Add(LightID.FrontFog,
            new VehicleLight(LightID.FrontFog, "_FFog", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.FrontFog.InputAction), SetLightsDefaultBehaviour,
                AllLightsOfType(LightID.FrontFog)));
        lights.Add(LightID.RearFog,
            new VehicleLight(LightID.RearFog, "_BFog", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.RearFog.InputAction), SetLightsDefaultBehaviour,
                AllLightsOfType(LightID.RearFog)));
        lights.Add(LightID.LeftBlinker,
            new VehicleLight(LightID.LeftBlinker, "_LBlinker", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.LeftBlinker.InputAction), SetBlinker,
                AllLightsOfType(LightID.LeftBlinker)));
        lights.Add(LightID.RightBlinker,
            new VehicleLight(LightID.RightBlinker, "_RBlinker", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.RightBlinker.InputAction), SetBlinker,
                AllLightsOfType(LightID.RightBlinker)));
        lights.Add(LightID.Warning,
            new VehicleLight(LightID.Warning, "", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.Warning.InputAction), SetWarnings,
                AllLightsOfType(LightID.Warning)));
        // The only standard light whose condition ignores the ignition and input buttons; it
        // follows IsBraking instead.
        lights.Add(LightID.Brake,
            new VehicleLight(LightID.Brake, "_Brakes", GlobalLightsMaterials,
                IsBraking, SetLightsDefaultBehaviour,
                AllLightsOfType(LightID.Brake)));
        lights.Add(LightID.FrontWorkLight,
            new VehicleLight(LightID.FrontWorkLight, "_B", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.FrontWorkLight.InputAction), SetLightsDefaultBehaviour,
                AllLightsOfType(LightID.FrontWorkLight)));
        lights.Add(LightID.BackWorkLight,
            new VehicleLight(LightID.BackWorkLight, "_G", GlobalLightsMaterials,  CreateTurnOnLightCondition(LightID.BackWorkLight.InputAction),
                SetLightsDefaultBehaviour, AllLightsOfType(LightID.BackWorkLight)));
        // Emergency and Rotary are added only if the main vehicle's descriptor has such lights.
        // The VehicleLight is still built either way.
        CheckAndAdd(LightID.Emergency, new VehicleLight(LightID.Emergency, "_Emergency", GlobalLightsMaterials, 
                CreateTurnOnLightCondition(LightID.Emergency.InputAction), SetBlinker, AllLightsOfType(LightID.Emergency)),
            vehicleLights.RearEmergencyLights);
        
        CheckAndAdd(LightID.Rotary, new VehicleLight(LightID.Rotary, "_R", GlobalLightsMaterials,
                CreateTurnOnLightCondition(LightID.Rotary.InputAction), SetLightsDefaultBehaviour, AllLightsOfType(LightID.Rotary)),
            vehicleLights.RotatingLights);

        // Reverse lights need a gearbox; the condition treats any negative gear number as reverse.
        if (gearboxMainVehicle != null)
            lights.Add(LightID.RearGear,
                new VehicleLight(LightID.RearGear, "_BackGear", GlobalLightsMaterials,
                    () => gearboxMainVehicle.Gear() < 0, SetLightsDefaultBehaviour,
                    AllLightsOfType(LightID.RearGear)));
        // Runs each set method once with true only after the table is complete. SetWarnings
        // indexes both blinker entries directly and SetBlinker looks up Warning, so they must
        // already be present.
        foreach (VehicleLight light in lights.Values)
            light.DoSetMethod(true);
    }

    /// <summary>
    /// Returns a lazy condition evaluated on every poll. Every call here keeps the default, so
    /// these lights need the ignition to be on as well as the button held. For example, turning the
    /// ignition off turns dipped beams off on the next Update even if the button state is
    /// unchanged.
    /// </summary>
    private Func<bool> CreateTurnOnLightCondition(int actionId, bool needsKeyContact = true)
    {
        if(!needsKeyContact) return () => inputService.GetButton(actionId);
        
        return () => ignitionMainVehicle.Status != IgnitionState.ignOff && inputService.GetButton(actionId);
    }

    /// <summary>
    /// One skinned mesh per descriptor, in the same order, main vehicle first; every VehicleLight
    /// receives the same list.
    /// </summary>
    private List<UnityEngine.SkinnedMeshRenderer> LoadRenderer()
    {
        List<UnityEngine.SkinnedMeshRenderer> GlobalLightsProperties = new List<UnityEngine.SkinnedMeshRenderer>();
        foreach (VehicleLightsDescriptor desc in descriptors)
        {
            GlobalLightsProperties.Add(desc.Vehicle.mainSkinnedMesh);
        }
        return GlobalLightsProperties;
    }

    private void CheckAndAdd(LightID lightId, VehicleLight vehicleLight, UnityEngine.Light[] lightDescriptor)
    {
        if(ObjectUtil.IsNotNull(lightDescriptor) && lightDescriptor.Length != 0)
            lights.Add(lightId, vehicleLight);
    }


    /// <summary>
    /// True if any tracked input reports braking that is not flagged hidden, or if either
    /// main-vehicle brake is above 0.05. For example, a front brake of 0.03 and a rear brake of
    /// 0.06 counts as braking.
    /// </summary>
    private bool IsBraking()
    {
        return vehicleInputs.Any(input => input.IsBraking() && !input.IsHiddenBrake()) ||
               (brakesMainVehicle.FrontBrake > 0.05 || brakesMainVehicle.RearBrake > 0.05);
    }

    /// <summary>
    /// Collects the matching light array from each descriptor, main vehicle first. IDs with no
    /// branch, such as Warning and LightBurst, get an empty list, which is why the LightBurst entry
    /// passes FullBeam.
    /// </summary>
    private List<UnityEngine.Light> AllLightsOfType(LightID lightType)
    {
        List<UnityEngine.Light> list = new List<UnityEngine.Light>();
        foreach (VehicleLightsDescriptor Desc in descriptors)
        {
            if (lightType.Equals(LightID.SideLight)) list.AddRange(Desc.PositionLights);
            if (lightType.Equals(LightID.DippedBeam)) list.AddRange(Desc.BeamLights);
            if (lightType.Equals(LightID.FullBeam)) list.AddRange(Desc.FullBeamLights);
            if (lightType.Equals(LightID.FrontFog)) list.AddRange(Desc.FrontFogLights);
            if (lightType.Equals(LightID.RearFog)) list.AddRange(Desc.RearFogLights);
            if (lightType.Equals(LightID.LeftBlinker)) list.AddRange(Desc.LeftBlinkerLights);
            if (lightType.Equals(LightID.RightBlinker)) list.AddRange(Desc.RightBlinkerLights);
            if (lightType.Equals(LightID.Brake)) list.AddRange(Desc.BrakeLights);
            if (lightType.Equals(LightID.RearGear)) list.AddRange(Desc.RearGearLights);
            if (lightType.Equals(LightID.Emergency)) list.AddRange(Desc.RearEmergencyLights);
            if (lightType.Equals(LightID.Rotary)) list.AddRange(Desc.RotatingLights);
            if (lightType.Equals(LightID.FrontWorkLight)) list.AddRange(Desc.FrontWorkLights);
            if (lightType.Equals(LightID.BackWorkLight)) list.AddRange(Desc.BackWorkLights);
        }
        return list;
    }
    
    /// <summary>
    /// Polls every entry each frame; the set method an entry runs decides whether lights, shaders
    /// or blink coroutines change.
    /// </summary>
    public void Update()
    {
        foreach (VehicleLight light in lights.Values)
        {
            light.DoSetMethod();
        }
    }
    

   /// <summary>
   /// Ignores IDs not in the table, so it is harmless for lights that CheckAndAdd skipped.
   /// </summary>
   private void SetLightsDefaultBehaviour(LightID id)
   {
       if (lights.ContainsKey(id))
       {
           lights[id].SetLights();
           lights[id].SetShader();
       }
   }

    /// <summary>
    /// While hazard warnings are on, turn-signal changes are ignored so the warning blink keeps
    /// control; only Emergency gets past that check. When the light is on, a blink coroutine is
    /// started with the main descriptor's BlinkTime. When it is off, any blink is stopped and the
    /// plain light and shader state is applied.
    /// </summary>
    public void SetBlinker(LightID blinker)
    {
        if (lights.ContainsKey(LightID.Warning) && lights[LightID.Warning].CurrentStatus && !blinker.Equals(LightID.Emergency))
            return;
        if (lights.ContainsKey(blinker) && lights[blinker].CurrentStatus)
            blinkCoroutines.Add(blinker,
                coroutineService.StartCoroutine(this, lights[blinker].Blink(descriptors[0].BlinkTime)));
        else
        {
            if (blinkCoroutines.ContainsKey(blinker))
            {
                StopBlink(blinker);
            }
            SetLightsDefaultBehaviour(blinker);
        }
    }

    public void SetLightBurst(LightID burst)
    {
        if (lights.ContainsKey(burst)) lights[burst].Burst();
    }

    /// <summary>
    /// Both blinkers are always stopped first so neither keeps its own coroutine. When warnings are
    /// on, both restart together with the same timing. When warnings are off, each blinker's set
    /// method runs again with true so it goes back to its own input.
    /// </summary>
    public void SetWarnings(LightID warning)
    {
        StopBlink(LightID.LeftBlinker);
        StopBlink(LightID.RightBlinker);
        
        if (lights.ContainsKey(warning) && lights[warning].CurrentStatus)
        {
            blinkCoroutines.Add(LightID.LeftBlinker,
                coroutineService.StartCoroutine(this, lights[LightID.LeftBlinker].Blink(descriptors[0].BlinkTime)));
            blinkCoroutines.Add(LightID.RightBlinker,
                coroutineService.StartCoroutine(this, lights[LightID.RightBlinker].Blink(descriptors[0].BlinkTime)));
        }
        else
        {
            lights[LightID.RightBlinker].DoSetMethod(true);
            lights[LightID.LeftBlinker].DoSetMethod(true);
        }
    }

    /// <summary>
    /// Does nothing if the light is not blinking, so callers may call it freely.
    /// </summary>
    private void StopBlink(LightID blinker)
    {
        if(!blinkCoroutines.ContainsKey(blinker))
            return;
        coroutineService.StopCoroutine(this, blinkCoroutines[blinker]);
        blinkCoroutines.Remove(blinker);
    }

    /// <summary>
    /// Requires the ID to be in the table; Dictionary indexing throws KeyNotFoundException
    /// otherwise, for example Rotary on a vehicle without rotating lights or RearGear without a
    /// gearbox.
    /// </summary>
    public bool GetLightStatus(LightID lightID)
    {
        return lights[lightID].CurrentStatus;
    }

    public void SetLightEnabled(LightID lightID, bool IsEnabled)
    {
        lights[lightID].SetEnable(IsEnabled);
    }

    /// <summary>
    /// Also drops the OnServiceReady handler in case the object is destroyed before the vehicle
    /// service became ready.
    /// </summary>
    private void UnSubscribeInput()
    {
        inputService.UnsubscribeButtonPressed(OnRotaryInputPressed, RotaryActionName);
        inputService.UnsubscribeButtonReleased(OnRotaryInputReleased, RotaryActionName);
        vehicleService.OnCompletedSpawn -= OnSpawn;
        vehicleService.OnServiceReady -= InitializeLights;
    }

    private void OnDestroy()
    {
        UnSubscribeInput();
        CleanResources();
    }

    /// <summary>
    /// Disposes any remaining blink enumerators and clears the key's slot; the key list is copied
    /// first because writing to a Dictionary entry during enumeration of its keys is not allowed.
    /// </summary>
    private void CleanResources()
    {
        descriptors.Clear();
        descriptors = null;
        lights.Clear();
        lights = null;
        vehicleInputs.Clear();
        vehicleInputs = null;
        foreach (LightID id in new List<LightID>(blinkCoroutines.Keys))
        {
            blinkCoroutines[id].Dispose();
            blinkCoroutines[id] = null;
        }
    }

    #region Service Impl

    public void SubscribeToFlow(IOrchestrator orchestrator)
    {
        orchestrator.SubscribeInitializeInScene(this);
    }

    /// <summary>
    /// Called by the orchestrator. It runs setup at once if the vehicle service is ready, and
    /// otherwise defers it to OnServiceReady.
    /// </summary>
    public void InitializeInScene()
    {
        if (vehicleService.IsServiceReady)
            InitializeLights(null);
        else
            vehicleService.OnServiceReady += InitializeLights;
    }

    #endregion
}
