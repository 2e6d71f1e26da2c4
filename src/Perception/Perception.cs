/*
 * Declares the read-only view a vehicle gives of traffic lights, stop signs, reserved nodes,
 * crossings, its lane and emergency vehicles behind it. IVehicleEntity hands this view out.
 */
using Perception.Stimulus;

// What the main vehicle perceives of signals, lanes and other traffic.
namespace Perception
{
    public interface IVehiclePerceptionController
    {
        bool HasTrafficLight { get; }
        TSTrafficLight.LightType TrafficLightColor { get; }
        PrioritySignalStimulus.IntersectionStatus CurrentTrafficLightStatus { get; }
        bool HasStop { get; }
        PrioritySignalStimulus.IntersectionStatus CurrentStopStatus { get; }
        bool HasSteppedOnReservedNode { get; }
        bool HasSteppedOnPedestrianCrossing { get; }
        bool IsInCorrectLane { get; }
        bool HasEmergencyVehicleBehind { get; }
        float EmergencyVehicleDistance { get; }
    }
}

namespace Perception.Stimulus
{
    public class PrioritySignalStimulus
    {
        /// <summary>
        /// Both CurrentTrafficLightStatus and CurrentStopStatus take these values, and None is the
        /// default.
        /// </summary>
        public enum IntersectionStatus
        {
            None,
            Seen,
            Passed
        }
    }
}
