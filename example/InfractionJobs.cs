// Runs the Infraction jobs once and prints what came back.
using System;
using Hosts;
using HutongGames.PlayMaker;
using Perception.Stimulus;
using TellaDor.PlayMaker.Actions;
using UnityEngine;
using static Perception.Stimulus.PrioritySignalStimulus.IntersectionStatus;
using static TSTrafficLight.LightType;

public static class InfractionJobs
{
    /// <summary>
    /// Run sets this and Fire reads it, so Fire works only after Run has created the scene. Every
    /// check spawns its car into this same scene.
    /// </summary>
    static Scene scene;

    public static void Run()
    {
        scene = new Scene();

        // Only this action gets thresholdDistance 0; the far check's action keeps its default
        // threshold. The printed distance is read back from this action after both checks have
        // run.
        var emergency = new HasEmergencyVehicle { sendEvent = new FsmEvent("EmergencyVehicle"), thresholdDistance = 0, distance = new FsmFloat() };
        var near = Fire(emergency, c => { c.HasEmergencyVehicleBehind = true; c.EmergencyVehicleDistance = 150; });
        var far = Fire(new HasEmergencyVehicle { sendEvent = new FsmEvent("EmergencyVehicle"), distance = new FsmFloat() },
            c => { c.HasEmergencyVehicleBehind = true; c.EmergencyVehicleDistance = 250; });
        Console.WriteLine($"HasEmergencyVehicle: threshold 0 -> distance {emergency.distance.Value}; behind at 150: {near}; at 250: {far}");

        // Each light-and-status pair gets a fresh action and car; the pairs vary the colour and
        // whether the light is seen or passed.
        Console.WriteLine("HasRedTrafficLight: " + string.Join("; ", Array.ConvertAll(
            new[] { (Red, Seen), (Yellow, Seen), (Green, Seen), (Red, Passed) },
            l => $"{l.Item1} {l.Item2}: " + Fire(new HasRedTrafficLight { sendEvent = new FsmEvent("RedTrafficLight") },
                c => { c.HasTrafficLight = true; c.TrafficLightColor = l.Item1; c.CurrentTrafficLightStatus = l.Item2; }))));

        Console.WriteLine("HasStop: " + string.Join("; ", Array.ConvertAll(new[] { Seen, PrioritySignalStimulus.IntersectionStatus.None },
            s => $"stop {s}: " + Fire(new HasStop { sendEvent = new FsmEvent("Stop") }, c => { c.HasStop = true; c.CurrentStopStatus = s; }))));

        Console.WriteLine("StepOnReservedNode: on a reserved node: " +
            Fire(new StepOnReservedNode { sendInfractionEvent = new FsmEvent("ReservedNode") }, c => c.HasSteppedOnReservedNode = true));
        Console.WriteLine("StepOnReservedNodeForPedestrian: on a crossing: " +
            Fire(new StepOnReservedNodeForPedestrian { sendInfractionEvent = new FsmEvent("PedestrianCrossing") }, c => c.HasSteppedOnPedestrianCrossing = true));
        Console.WriteLine("UsingCorrectLane: in the correct lane: " +
            Fire(new UsingCorrectLane { sendEvent = new FsmEvent("CorrectLane") }, c => c.IsInCorrectLane = true));
        Console.WriteLine("UsingLaneReserved: not in the correct lane: " +
            Fire(new UsingLaneReserved { sendEvent = new FsmEvent("LaneReserved") }, c => c.IsInCorrectLane = false));

        // Unlike Fire, Infraction is entered on a real owner holding an InfractionFSM and is never
        // updated, so the printed flag reflects entry alone.
        Console.WriteLine("Infraction: " + string.Join("; ", Array.ConvertAll(new[] { true, false }, flag =>
        {
            var owner = new GameObject("Car");
            var infractions = owner.AddComponent<InfractionFSM>();
            scene.Enter(owner, new Infraction { isInfraction = new FsmBool { Value = flag } });
            return $"isInfraction {flag} -> InfractionFSM.IsInfraction {infractions.IsInfraction}";
        })));
    }

    // Spawns a main vehicle perceiving what perceive sets, enters the action, updates once; events on entry and on the update.
    static string Fire(FsmStateAction action, Action<SimVehicle> perceive)
    {
        var car = new SimVehicle("Car");
        // perceive runs before Spawn, so the car already carries its perception values when it
        // joins the scene.
        perceive(car);
        scene.Vehicles.Spawn(car);
        var fsm = scene.Enter(null, action);
        var onEntry = Scene.Sent(fsm);
        // Clearing the events after reading the entry ones makes the update part list only what
        // Update sent.
        fsm.SentEvents.Clear();
        fsm.Update();
        return $"entry [{onEntry}] update [{Scene.Sent(fsm)}]";
    }
}
