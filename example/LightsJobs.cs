// Runs the Lights jobs once and prints what came back.
using System;
using System.Collections.Generic;
using System.Linq;
using Hosts;
using TellaDor.Services;
using UnityEngine;
using VehicleDynamics;
using VehicleFactory;

/// <summary>
/// Run builds one default Rig and walks it through ignition, plain switches, vehicle dynamics,
/// blinkers, beacons and a direct controller call. Each result is read back as lamp and shader
/// state on both car and trailer.
/// </summary>
public static class LightsJobs
{
    /// A car (ignition on or off) and a trailer, each with a lamp of every kind (beacons only on the car) and a mesh with
    /// materials, spawned now or later, in a scene whose installer-bound lights controller has run InitializeInScene.
    public class Rig
    {
        /// Lamp kinds by descriptor field (less "Lights"): input action, shader property; the first seven plain switches.
        public static readonly Dictionary<string, (int Action, string Prop)> Kinds = new()
        {
            ["position"] = (8, "_Position"), ["beam"] = (9, "_Dips"), ["fullBeam"] = (10, "_Beams"), ["frontFog"] = (13, "_FFog"),
            ["rearFog"] = (14, "_BFog"), ["frontWork"] = (274, "_B"), ["backWork"] = (274, "_G"), ["leftBlinker"] = (11, "_LBlinker"),
            ["rightBlinker"] = (12, "_RBlinker"), ["brake"] = (0, "_Brakes"), ["rearGear"] = (0, "_BackGear"),
            ["rearEmergency"] = (247, "_Emergency"), ["rotating"] = (248, "_R"),
        };

        public readonly Scene Scene = new Scene();
        public readonly SimVehicle Car = new SimVehicle("Car"), Trailer = new SimVehicle("Trailer");
        public readonly VehicleLightsDescriptor Lights, TrailerLights;
        /// <summary>
        /// Set only when beacons is true; otherwise it stays null, and reading Rotate from it
        /// throws.
        /// </summary>
        public readonly Animator Animator;
        /// <summary>
        /// Resolved on every access and cast to the concrete controller, which throws
        /// InvalidCastException if the container binds another type.
        /// </summary>
        public VehicleLightsController Ctl => (VehicleLightsController)Scene.Resolve<IVehicleLightsController>();

        /// <summary>
        /// Order matters: the descriptors and the roof exist before the factories are built from
        /// them. InitializeInScene runs last, after the vehicles are spawned when spawn is true.
        /// </summary>
        public Rig(bool ignition = false, bool beacons = true, bool spawn = true)
        {
            Car.Status = ignition ? IgnitionState.ignOn : IgnitionState.ignOff;
            Lights = Make(Car, beacons);
            TrailerLights = Make(Trailer, false);
            if (beacons)
            {
                // The roof gets one slot transform per rotating lamp of the car, which with
                // beacons on is exactly one.
                var roof = Child(Car.Root, "Roof");
                Animator = roof.AddComponent<Animator>();
                roof.AddComponent<SelectionRotatingLightContainerDescriptor>().selectionRotatingLightContainers =
                    Lights.rotatingLights.Select(_ => Child(roof, "Slot").transform).ToList();
            }
            Scene.Vehicles.MotorVehicleFactory = new LightsFactory(Lights);
            Scene.Vehicles.TrailerFactories = new IVehicleFactory[] { new LightsFactory(TrailerLights) };
            if (spawn)
                Spawn();
            Scene.InitializeInScene();
        }

        /// <summary>
        /// A null parent leaves the new object at the root.
        /// </summary>
        static GameObject Child(GameObject p, string name) { var g = new GameObject(name); g.transform.SetParent(p?.transform); return g; }

        static VehicleLightsDescriptor Make(SimVehicle v, bool beacons)
        {
            var body = Child(v.Root, "Body");
            var mesh = body.AddComponent<SkinnedMeshRenderer>();
            var lamps = new Material("Lamps (Instance)");
            // The Lamps material fills slots 0 and 2 under the name "Lamps (Instance)", next to a
            // null slot. State reads the shader property from slot 0.
            mesh.sharedMaterials = new[] { lamps, new Material("Body"), lamps, null, new Material("Glass") };
            body.AddComponent<VehicleMeshDescriptor>().mainSkinnedMesh = mesh;
            // The descriptor lives on its own root object, not under the vehicle.
            var d = Child(null, v.Id + "Lights").AddComponent<VehicleLightsDescriptor>();
            d.materialNames = new[] { "Lamps", "Glass" };
            d.blinkTime = 0.25f;
            // Every kind gets one Light, except the beacon kinds (actions 247 and 248), which get
            // none when beacons is false. For example, rotating on the trailer gives Range(0, 0),
            // an empty array.
            foreach (var k in Kinds.Keys)
                Field(k).SetValue(d, Enumerable.Range(0, beacons || Kinds[k].Action < 247 ? 1 : 0)
                    .Select(_ => Child(d.gameObject, "Lamp").AddComponent<Light>()).ToArray());
            return d;
        }

        /// <summary>
        /// The field name is the kind plus "Lights", so "fullBeam" maps to fullBeamLights. An
        /// unknown kind gives null, and the later SetValue or GetValue throws.
        /// </summary>
        static System.Reflection.FieldInfo Field(string kind) => typeof(VehicleLightsDescriptor).GetField(kind + "Lights");

        public void Spawn() => Scene.Vehicles.Spawn(Car, Trailer);

        /// Makes the change, steps a frame and gives State(kind).
        public string Set(Action change, string kind = "position") { change(); Scene.Frames(1); return State(kind); }

        public string Press(int action, string kind = "position") => Set(() => Scene.Input.Press(action), kind);
        public string Release(int action, string kind = "position") => Set(() => Scene.Input.Release(action), kind);

        /// "on": the kind's lamps (car and trailer) lit and its property 1 on both meshes; "off": dark and 0.
        public string State(string kind)
        {
            var p = Kinds[kind].Prop;
            var ds = new[] { Lights, TrailerLights };
            // Distinct collapses the states of all of a kind's lamps on car and trailer, so a mix
            // prints as "on/off". The trailer adds nothing for beacon kinds, since it has no such
            // lamps.
            var lit = ds.SelectMany(d => (Light[])Field(kind).GetValue(d)).Select(l => l.enabled ? "on" : "off").Distinct();
            var s = $"lamps {string.Join("/", lit)}, {p} {string.Join("/", ds.Select(d => d.Vehicle.mainSkinnedMesh.sharedMaterials[0].GetFloat(p)).Distinct())}";
            // Only full agreement is shortened: "lamps on, _Position 1" becomes "on". Anything
            // mixed, such as "lamps on, _Dips 0", is returned as it stands.
            return s == $"lamps on, {p} 1" ? "on" : s == $"lamps off, {p} 0" ? "off" : s;
        }

        /// Each kind's state a frame (1 on, else 0), sampled then stepped.
        public string Trace(int frames, params string[] kinds)
        {
            // The strings start null, and C# concatenation treats null as empty, so the first
            // append gives "1" or "0".
            var t = new string[kinds.Length];
            // The frame step sits in the loop increment, so each sample is taken before that
            // iteration's step. Three frames on two kinds give a result such as "010 101".
            for (var i = 0; i < frames; i++, Scene.Frames(1))
                for (var k = 0; k < kinds.Length; k++)
                    t[k] += State(kinds[k]) == "on" ? "1" : "0";
            return string.Join(" ", t);
        }
    }

    static void P(string s) => Console.WriteLine("VehicleLightsController " + s);

    public static void Run()
    {
        var r = new Rig();
        // These are every input the rig maps, plus 7 and 267, which no kind maps to directly; Run
        // later uses 7 for the hazards and 267 for the fullBeam burst.
        int[] all = { 7, 8, 9, 10, 11, 12, 13, 14, 247, 248, 267, 274 };
        foreach (var a in all)
            r.Scene.Input.Press(a);
        // All inputs are held for three frames with the ignition off before any state is read.
        Scene.Frames(3);
        P("ignition off, every input held: " + string.Join(", ", Rig.Kinds.Keys.Select(k => k + " " + r.State(k))));
        // Each release also steps a frame, so the inputs are cleared before the ignition is
        // switched on.
        foreach (var a in all)
            r.Release(a);

        r.Car.Status = IgnitionState.ignOn;
        // Take(7) keeps the plain switches, position through backWork. frontWork and backWork
        // share action 274, so one input drives both.
        P("ignition on, press -> release (car and trailer lamps, shader property): " + string.Join("; ", Rig.Kinds
            .Take(7)
            .Select(k => $"{k.Key} ({k.Value.Action}, {k.Value.Prop}) {r.Press(k.Value.Action, k.Key)} -> {r.Release(k.Value.Action, k.Key)}")) +
            $"; burst (267) fullBeam {r.Press(267, "fullBeam")} -> {r.Release(267, "fullBeam")}");

        // Each Set steps one frame. The rear brake is checked while the front force of 0.05 is
        // still set, since it is never reset.
        P($"dynamics: brake input {r.Set(() => r.Car.Braking = true, "brake")}, none {r.Set(() => r.Car.Braking = false, "brake")}; " +
          $"brake force front 0.05 {r.Set(() => r.Car.FrontBrake = 0.05, "brake")}, rear 0.06 {r.Set(() => r.Car.RearBrake = 0.06, "brake")}; " +
          $"gear -1 rearGear {r.Set(() => r.Car.GearValue = -1, "rearGear")}, gear 1 {r.Set(() => r.Car.GearValue = 1, "rearGear")}");

        // Applies one input, steps a frame, then samples nine frames of both blinkers.
        string Blink(Action<int> input, int action) { input(action); Scene.Frames(1); return r.Trace(9, "leftBlinker", "rightBlinker"); }
        // Left (11) stays held through the hazard press and release, which is why it can resume;
        // it is released only at the end.
        P($"blink (BlinkTime 0.25 s, 0.1 s frames; left right): left (11) {Blink(r.Scene.Input.Press, 11)}; hazards (7) on it " +
          $"{Blink(r.Scene.Input.Press, 7)}; hazards off, left resumes {Blink(r.Scene.Input.Release, 7)}; left released {r.Release(11, "leftBlinker")}");

        // Press itself steps a frame before the trace begins.
        r.Press(247);
        // Animator.GetBool is read right after each Press and Release, so it shows the Rotate flag
        // one frame after the input changed.
        P($"beacons: emergency (247) {r.Trace(5, "rearEmergency")}, released {r.Release(247, "rearEmergency")}; rotary (248) held " +
          $"{r.Press(248, "rotating")}, Rotate {r.Animator.GetBool("Rotate")}; released {r.Release(248, "rotating")}, Rotate {r.Animator.GetBool("Rotate")}");

        var side = VehicleLightsController.LightID.SideLight;
        // The side light is switched off through the controller before position is pressed, to see
        // whether the input turns it back on.
        r.Ctl.SetLightEnabled(side, false);
        P($"SetLightEnabled(SideLight, false), position (8) held: {r.Press(8)}, GetLightStatus {r.Ctl.GetLightStatus(side)}");

        // Null material slots print as "null" rather than throwing.
        string Names(IEnumerable<Material> m) => string.Join(", ", m.Select(x => x?.name ?? "null"));
        // Reads the names of the descriptor's Vehicle and of its parent, so a Vehicle with no
        // parent throws here.
        string Of(VehicleLightsDescriptor d) => d.Vehicle.name + " of " + d.Vehicle.transform.parent.name;
        Console.WriteLine($"VehicleLightsDescriptor: LightsMaterial [{Names(r.Lights.LightsMaterial)}] from " +
          $"[{Names(r.Lights.Vehicle.mainSkinnedMesh.sharedMaterials)}] named [Lamps, Glass]; Vehicle {Of(r.Lights)}, trailer's {Of(r.TrailerLights)}");
    }
}
