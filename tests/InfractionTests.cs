/*
 * Exercises PlayMaker perception and infraction actions against a simulated vehicle and checks
 * which FSM events they send. Each test spawns a SimVehicle into a Scene, enters a state holding
 * the actions, sometimes runs Update, and compares Scene.Sent with a comma-separated list of event
 * names. Entering and updating are separate steps, so a doubled name such as "E,E" means the
 * action fired on both.
 */
using Hosts;
using HutongGames.PlayMaker;
using TellaDor.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static Perception.Stimulus.PrioritySignalStimulus.IntersectionStatus;
using static TSTrafficLight.LightType;
using S = Perception.Stimulus.PrioritySignalStimulus.IntersectionStatus;
using L = TSTrafficLight.LightType;

public class InfractionTests
{
    /// <summary>
    /// The one-letter names are what the expected strings in each case list.
    /// </summary>
    static FsmEvent E(string n) => new FsmEvent(n);

    /// <summary>
    /// A threshold of zero or below falls back to 200: with threshold 0 a vehicle at 150 fires, and
    /// with threshold -5 one at 250 stays silent. A positive threshold is used as given, so 300
    /// catches 250, but only while a vehicle is behind.
    /// </summary>
    [Theory]
    [InlineData(0f, true, 150f, 200f, "E,E")]
    [InlineData(-5f, true, 250f, 200f, "")]
    [InlineData(300f, true, 250f, 300f, "E,E")]
    [InlineData(300f, false, 10f, 300f, "")]
    public void EmergencyVehicleWithinThreshold(float thr, bool behind, float at, float used, string sent)
    {
        var s = new Scene();
        s.Vehicles.Spawn(new SimVehicle("C") { HasEmergencyVehicleBehind = behind, EmergencyVehicleDistance = at });
        var a = new HasEmergencyVehicle { sendEvent = E("E"), thresholdDistance = thr, distance = new FsmFloat() };
        var f = s.Enter(null, a);
        f.Update();
        // The distance output reports the threshold actually applied, which is how the 200
        // fallback is observed.
        Assert.Equal(used, a.distance.Value);
        Assert.Equal(sent, Scene.Sent(f));
    }

    /// <summary>
    /// Only a red or yellow light whose status is Seen fires; a single "R" is expected although
    /// Update runs after entering.
    /// </summary>
    [Theory]
    [InlineData(true, Red, Seen, "R")]
    [InlineData(true, Yellow, Seen, "R")]
    [InlineData(true, Green, Seen, "")]
    [InlineData(true, Red, Passed, "")]
    [InlineData(false, Red, Seen, "")]
    public void RedOrYellowSeenLight(bool has, L color, S status, string sent)
    {
        var s = new Scene();
        s.Vehicles.Spawn(new SimVehicle("C") { HasTrafficLight = has, TrafficLightColor = color, CurrentTrafficLightStatus = status });
        var f = s.Enter(null, new HasRedTrafficLight { sendEvent = E("R") });
        f.Update();
        Assert.Equal(sent, Scene.Sent(f));
    }

    /// <summary>
    /// Update is never called here, so the expected "S" comes from entering alone.
    /// </summary>
    [Theory]
    [InlineData(true, Seen, "S")]
    [InlineData(true, S.None, "")]
    [InlineData(false, Seen, "")]
    public void SeenStop(bool has, S status, string sent)
    {
        var s = new Scene();
        s.Vehicles.Spawn(new SimVehicle("C") { HasStop = has, CurrentStopStatus = status });
        Assert.Equal(sent, Scene.Sent(s.Enter(null, new HasStop { sendEvent = E("S") })));
    }

    /// <summary>
    /// Each step action fires on entering and again on the update, giving a doubled name.
    /// </summary>
    [Theory]
    [InlineData(true, false, "N,N")]
    [InlineData(false, true, "P,P")]
    [InlineData(false, false, "")]
    public void SteppingOnReservedNodeOrCrossing(bool node, bool crossing, string sent)
    {
        var s = new Scene();
        s.Vehicles.Spawn(new SimVehicle("C") { HasSteppedOnReservedNode = node, HasSteppedOnPedestrianCrossing = crossing });
        var f = s.Enter(null, new StepOnReservedNode { sendInfractionEvent = E("N") },
            new StepOnReservedNodeForPedestrian { sendInfractionEvent = E("P") });
        f.Update();
        Assert.Equal(sent, Scene.Sent(f));
    }

    /// <summary>
    /// Exactly one of the two lane actions fires, chosen by whether the vehicle is in its correct
    /// lane.
    /// </summary>
    [Theory]
    [InlineData(true, "C")]
    [InlineData(false, "W")]
    public void LanesCheckedFromFirstUpdate(bool inLane, string sent)
    {
        var s = new Scene();
        s.Vehicles.Spawn(new SimVehicle("C") { IsInCorrectLane = inLane });
        var f = s.Enter(null, new UsingCorrectLane { sendEvent = E("C") }, new UsingLaneReserved { sendEvent = E("W") });
        // Entering sends nothing; the lane check first happens on Update.
        Assert.Empty(f.SentEvents);
        f.Update();
        Assert.Equal(sent, Scene.Sent(f));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void InfractionSetsOwnersFlag(bool flag)
    {
        var o = new GameObject("C");
        var i = o.AddComponent<InfractionFSM>();
        // The flag is preset to the opposite value, so the assertion can only pass if entering the
        // action wrote it to the owner's InfractionFSM.
        i.SetInfraction(!flag);
        new Scene().Enter(o, new Infraction { isInfraction = new FsmBool { Value = flag } });
        Assert.Equal(flag, i.IsInfraction);
    }

    [Fact]
    public void SilentUntilVehicleReadyThenPerceives()
    {
        var s = new Scene();
        var f = s.Enter(null,
            new HasEmergencyVehicle { sendEvent = E("E"), distance = new FsmFloat() },
            new HasRedTrafficLight { sendEvent = E("R"), everyFrame = true },
            new HasStop { sendEvent = E("S"), everyFrame = true },
            new StepOnReservedNode { sendInfractionEvent = E("N") },
            new StepOnReservedNodeForPedestrian { sendInfractionEvent = E("P") },
            new UsingCorrectLane { sendEvent = E("C") },
            new UsingLaneReserved { sendEvent = E("W") });
        // No vehicle exists yet, so every action must stay quiet instead of failing.
        f.Update();
        Assert.Empty(f.SentEvents);
        s.Vehicles.Spawn(new SimVehicle("C")
        {
            HasEmergencyVehicleBehind = true, EmergencyVehicleDistance = 10, HasTrafficLight = true, TrafficLightColor = Red,
            CurrentTrafficLightStatus = Seen, HasStop = true, CurrentStopStatus = Seen, HasSteppedOnReservedNode = true,
            HasSteppedOnPedestrianCrossing = true, IsInCorrectLane = true
        });
        f.Update();
        // Each event appears once, in the order the actions were added, because the earlier pass
        // sent nothing; "W" is absent since the vehicle is in its correct lane.
        Assert.Equal("E,R,S,N,P,C", Scene.Sent(f));
    }
}
