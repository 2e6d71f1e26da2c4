/*
 * Declares the vehicle service, which hands out the main vehicle and trailers and reports
 * readiness through IService and SubscribeVehicleReady. It also declares small gearbox, brake,
 * ignition and driver-input interfaces that can be asked for by type through
 * IVehicle.GetInteriorComponent.
 */
using System;
using Perception;
using TellaDor.Services;
using UnityEngine;

// The vehicle service and the parts of a simulated vehicle the lights and actions read.
namespace VehicleDynamics
{
    public interface IVehicleService : IService
    {
        IVehicleEntity MainVehicle { get; }
        IVehicleEntity[] Trailers { get; }
        event Action OnCompletedSpawn;
        void SubscribeVehicleReady(Action onReady);
    }

    public interface IVehicleEntity
    {
        string Id { get; }
        IVehiclePerceptionController PerceptionController { get; }
        IVehicle Dynamics { get; }
        void AddChild(Transform child);
        T GetComponentInVehicle<T>();
    }

    public interface IVehicle
    {
        T GetInteriorComponent<T>();
    }

    public interface IGearbox
    {
        int Gear();
    }

    public interface IVehicleBrakes
    {
        double FrontBrake { get; }
        double RearBrake { get; }
    }

    public interface IIgnitionController
    {
        IgnitionState Status { get; }
    }

    /// <summary>
    /// ignOff is the first value, so it is the default of an IgnitionState field.
    /// </summary>
    public enum IgnitionState
    {
        ignOff,
        ignOn,
        ignStart
    }

    public interface IVehicleInput
    {
        bool IsBraking();
        bool IsHiddenBrake();
    }
}
