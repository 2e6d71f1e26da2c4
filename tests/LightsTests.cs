/*
 * Checks VehicleLightsController through a Rig that wraps a scene with a car, a trailer and input.
 * Rig.Press and Rig.Release return the resulting state of a light kind, Rig.Set applies vehicle
 * values and reports one kind, and Rig.Trace samples per-frame blink patterns, one space-separated
 * string per kind. The cases cover input mapping, ignition gating, brake and reverse rules,
 * blinker and hazard phasing, beacons, late spawning and disabled lights.
 */
using System.Collections.Generic;
using System.Linq;
using VehicleDynamics;
using Xunit;
using static LightsJobs;
using ID = VehicleLightsController.LightID;

public class LightsTests
{
    /// <summary>
    /// Some actions drive several kinds: 274 lights both front and back work lamps, and both 10 and
    /// 267 light the full beam.
    /// </summary>
    [Theory]
    [InlineData(8, "position")]
    [InlineData(9, "beam")]
    [InlineData(10, "fullBeam")]
    [InlineData(13, "frontFog")]
    [InlineData(14, "rearFog")]
    [InlineData(274, "frontWork")]
    [InlineData(274, "backWork")]
    [InlineData(267, "fullBeam")]
    public void InputLightsItsLampsUntilReleased(int action, string kind)
    {
        var r = new Rig(true);
        Assert.Equal("on", r.Press(action, kind));
        Assert.Equal("off", r.Release(action, kind));
    }

    [Fact]
    public void DescriptorListsNamedMaterialsOnceAndFindsSiblingMesh()
    {
        var r = new Rig();
        var m = r.Lights.Vehicle.mainSkinnedMesh.sharedMaterials;
        // Only material slots 0 and 4 of the shared materials are expected, in that order.
        Assert.Equal(new[] { m[0], m[4] }, r.Lights.LightsMaterial);
        Assert.Same(r.Car.Root.transform, r.Lights.Vehicle.transform.parent);
        Assert.Same(r.Trailer.Root.transform, r.TrailerLights.Vehicle.transform.parent);
    }

    [Theory]
    [InlineData(IgnitionState.ignOff, "off")]
    [InlineData(IgnitionState.ignStart, "on")]
    public void IgnitionGatesInputLights(IgnitionState ignition, string state)
    {
        var r = new Rig();
        r.Car.Status = ignition;
        // Every kind with a positive input action is pressed, then action 7, whose effect shows in
        // the Warning status.
        foreach (var k in Rig.Kinds.Values.Where(k => k.Action > 0))
            r.Scene.Input.Press(k.Action);
        r.Press(7);
        Assert.All(Rig.Kinds.Keys.Where(k => Rig.Kinds[k].Action > 0), k => Assert.Equal(state, r.State(k)));
        Assert.Equal(state == "on", r.Ctl.GetLightStatus(ID.Warning));
    }

    /// <summary>
    /// Input braking lights the lamps unless hidden braking is set, and trailer braking lights them
    /// too. Without input, either brake value must exceed 0.05: 0.05 and 0.05 stay off, while a
    /// rear of 0.06 or a front of 0.06 turns them on.
    /// </summary>
    [Theory]
    [InlineData(true, false, false, 0, 0, "on")]
    [InlineData(true, true, false, 0, 0, "off")]
    [InlineData(false, false, true, 0, 0, "on")]
    [InlineData(false, false, false, 0.05, 0.05, "off")]
    [InlineData(false, false, false, 0.04, 0.06, "on")]
    [InlineData(false, false, false, 0.06f, 0, "on")]
    public void BrakeLightsFollowInputOrForceAbove005(bool input, bool hidden, bool trailer, double front, double rear, string state)
    {
        var r = new Rig();
        Assert.Equal(state, r.Set(() =>
        {
            (r.Car.Braking, r.Car.HiddenBrake, r.Trailer.Braking) = (input, hidden, trailer);
            (r.Car.FrontBrake, r.Car.RearBrake) = (front, rear);
        }, "brake"));
        Assert.Equal(state == "on", r.Ctl.GetLightStatus(ID.Brake));
    }

    [Theory]
    [InlineData(-1, "on")]
    [InlineData(0, "off")]
    [InlineData(1, "off")]
    public void ReverseLightsOnNegativeGear(int gear, string state)
    {
        var r = new Rig();
        Assert.Equal(state, r.Set(() => r.Car.GearValue = gear, "rearGear"));
    }

    [Fact]
    public void HazardsBlinkBothInPhaseOverABlinkerWhichResumesAfter()
    {
        var r = new Rig(true);
        r.Press(11);
        // Action 11 alone blinks the left side three frames on and three off while the right stays
        // dark.
        Assert.Equal("111000111 000000000", r.Trace(9, "leftBlinker", "rightBlinker"));
        r.Press(12);
        r.Press(7);
        // With action 7 held, both sides blink in phase regardless of the other blinker input.
        Assert.Equal("11100 11100", r.Trace(5, "leftBlinker", "rightBlinker"));
        r.Release(12);
        // Releasing 12 while 7 is held leaves both sides blinking.
        Assert.Equal("111000 111000", r.Trace(6, "leftBlinker", "rightBlinker"));
        r.Release(7);
        // Once 7 is released, the still-held left blinker resumes on its own.
        Assert.Equal("1110 0000", r.Trace(4, "leftBlinker", "rightBlinker"));
        Assert.Equal("off", r.Release(11, "leftBlinker"));
    }

    [Fact]
    public void BeaconsBlinkAndRotateWhileHeld()
    {
        var r = new Rig(true);
        r.Press(247);
        Assert.Equal("111000", r.Trace(6, "rearEmergency"));
        Assert.Equal("off", r.Release(247, "rearEmergency"));
        Assert.Equal("on", r.Press(248, "rotating"));
        // Holding 248 also sets the animator's Rotate flag, and releasing it clears the flag.
        Assert.True(r.Animator.GetBool("Rotate"));
        Assert.Equal("Slot", r.Lights.rotatingLights[0].transform.parent.name);
        Assert.Equal("off", r.Release(248, "rotating"));
        Assert.False(r.Animator.GetBool("Rotate"));
    }

    [Fact]
    public void VehicleWithoutBeaconsHasNoRotaryOrEmergencyLight()
    {
        var r = new Rig(true, beacons: false);
        r.Press(247);
        r.Press(248);
        // Without beacons the Rotary and Emergency lights are never registered, so querying them
        // throws, yet pressing their inputs does not and other lights still work.
        Assert.Throws<KeyNotFoundException>(() => r.Ctl.GetLightStatus(ID.Rotary));
        Assert.Throws<KeyNotFoundException>(() => r.Ctl.GetLightStatus(ID.Emergency));
        Assert.Equal("on", r.Press(8));
    }

    [Fact]
    public void VehicleSpawnedAfterInitializeInSceneMakesLightsReady()
    {
        var r = new Rig(true, spawn: false);
        var ready = 0;
        // OnReady must fire exactly once, when the vehicle appears after initialization.
        r.Ctl.OnReady += () => ready++;
        Assert.False(r.Ctl.IsReady);
        r.Spawn();
        Assert.True(r.Ctl.IsReady);
        Assert.Equal(1, ready);
        Assert.Equal("on", r.Press(8));
    }

    [Fact]
    public void DisabledLightKeepsItsLampsDark()
    {
        var r = new Rig(true);
        r.Ctl.SetLightEnabled(ID.SideLight, false);
        // Disabling keeps the lamps off even though the status reads on and the material's
        // _Position value is 1; re-enabling lights the lamps for the still-held input.
        Assert.Equal("lamps off, _Position 1", r.Press(8));
        Assert.True(r.Ctl.GetLightStatus(ID.SideLight));
        r.Ctl.SetLightEnabled(ID.SideLight, true);
        Assert.Equal("on", r.State("position"));
    }
}
