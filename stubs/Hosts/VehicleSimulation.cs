// Stand-in for the vehicle simulation: the vehicle service, a vehicle with settable dynamics and perception, and
// the vehicle factory handing out the lights objects it was given.
using System;
using Perception;
using Perception.Stimulus;
using TellaDor.Services;
using UnityEngine;
using VehicleDynamics;
using VehicleFactory;

namespace Hosts
{
    public class SimVehicle : IVehicleEntity, IVehicle, IGearbox, IVehicleBrakes, IIgnitionController, IVehicleInput, IVehiclePerceptionController
    {
        public readonly GameObject Root;
        public SimVehicle(string id) { Id = id; Root = new GameObject(id); }

        public string Id { get; }
        public IVehiclePerceptionController PerceptionController => this;
        public IVehicle Dynamics => this;
        public void AddChild(Transform child) => child.SetParent(Root.transform);
        public T GetComponentInVehicle<T>() => Root.GetComponentInChildren<T>(true);
        public T GetInteriorComponent<T>() => this is T part ? part : default;

        public int GearValue;
        public bool Braking, HiddenBrake;
        public int Gear() => GearValue;
        public bool IsBraking() => Braking;
        public bool IsHiddenBrake() => HiddenBrake;
        public double FrontBrake { get; set; }
        public double RearBrake { get; set; }
        public IgnitionState Status { get; set; } = IgnitionState.ignOff;

        public bool HasTrafficLight { get; set; }
        public TSTrafficLight.LightType TrafficLightColor { get; set; }
        public PrioritySignalStimulus.IntersectionStatus CurrentTrafficLightStatus { get; set; }
        public bool HasStop { get; set; }
        public PrioritySignalStimulus.IntersectionStatus CurrentStopStatus { get; set; }
        public bool HasSteppedOnReservedNode { get; set; }
        public bool HasSteppedOnPedestrianCrossing { get; set; }
        public bool IsInCorrectLane { get; set; }
        public bool HasEmergencyVehicleBehind { get; set; }
        public float EmergencyVehicleDistance { get; set; }
    }

    public class VehicleSimulation : IVehicleService, IVehicleFactoryService
    {
        public bool IsServiceReady { get; private set; }
        public event Action<IService> OnServiceReady;
        public event Action OnCompletedSpawn;
        public IVehicleEntity MainVehicle { get; private set; }
        public IVehicleEntity[] Trailers { get; private set; } = new IVehicleEntity[0];
        public IVehicleFactory MotorVehicleFactory { get; set; }
        public IVehicleFactory[] TrailerFactories { get; set; } = new IVehicleFactory[0];

        public void SubscribeVehicleReady(Action onReady)
        {
            if (IsServiceReady)
                onReady();
            else
                OnServiceReady += _ => onReady();
        }

        public void Spawn(SimVehicle main, params SimVehicle[] trailers)
        {
            MainVehicle = main;
            Trailers = trailers;
            IsServiceReady = true;
            OnServiceReady?.Invoke(this);
            OnCompletedSpawn?.Invoke();
        }
    }

    public class LightsFactory : IVehicleFactory
    {
        private readonly VehicleLightsDescriptor lights;
        public LightsFactory(VehicleLightsDescriptor lights) { this.lights = lights; }
        public VehicleLightsDescriptor InstantiateLights() => lights;
    }
}
