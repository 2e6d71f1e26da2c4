/*
 * Holds a vehicle's inspector-assigned Light groups, one array per lighting function, and exposes
 * each through a read-only property, together with a blink interval. It also finds a
 * VehicleMeshDescriptor near this object and picks out that mesh's shared materials whose names
 * appear in materialNames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EPPZ.Unity.NonSerialPrefs.Runtime;
using GameCreator.Vehicles;
using GK.WorldController.UI;
using UnityEngine;

public class VehicleLightsDescriptor : MonoBehaviour
{
    /// <summary>
    /// Names are compared against shared material names after the " (Instance)" suffix is removed.
    /// </summary>
    public string[] materialNames;
    public Light[] positionLights;
    public Light[] beamLights;
    public Light[] fullBeamLights;
    public Light[] rearFogLights;
    public Light[] frontFogLights;
    public Light[] leftBlinkerLights;
    public Light[] rightBlinkerLights;
    public Light[] rearGearLights;
    public Light[] brakeLights;
    public Light[] rearEmergencyLights;
    public Light[] rotatingLights;
    public Light[] frontWorkLights;
    public Light[] backWorkLights;
    /// <summary>
    /// Cache filled on first use by the Vehicle getter.
    /// </summary>
    private VehicleMeshDescriptor vehicle;
    public List<Material> LightsMaterial
    {
        get
        {
            // A new list is built on every read, so repeated access rescans all materials.
            var materialList = new List<Material>();
            foreach (Material material in Vehicle.mainSkinnedMesh.sharedMaterials)
            {
                // Empty material slots are skipped.
                if (material.IsNull())
                    continue;
                // Stripping the suffix lets "Glass (Instance)" match an entry "Glass"; the
                // Contains check keeps a material used in several slots from being added twice.
                if (materialNames.Contains(material.name.Replace(" (Instance)", string.Empty)) && !materialList.Contains(material))
                    materialList.Add(material);
            }

            return materialList;
        }
    }

    public VehicleMeshDescriptor Vehicle
    {
        get
        {
            // The search starts at the parent, so it covers the parent itself and its children,
            // inactive ones included; if nothing is found the field stays null and the search
            // repeats on the next access.
            if (vehicle.IsNull())
            {
                vehicle = transform.parent.GetComponentInChildren<VehicleMeshDescriptor>(true);
            }

            return vehicle;
        }
    }

    /// <summary>
    /// These getters return the stored arrays themselves, so changes to their elements show up in
    /// this component.
    /// </summary>
    public Light[] PositionLights
    {
        get
        {
            return positionLights;
        }
    }
    public Light[] BeamLights
    {
        get
        {
            return beamLights;
        }
    }
    public Light[] FullBeamLights
    {
        get
        {
            return fullBeamLights;
        }
    }
    public Light[] RearFogLights
    {
        get
        {
            return rearFogLights;
        }
    }
    public Light[] FrontFogLights
    {
        get
        {
            return frontFogLights;
        }
    }
    public Light[] LeftBlinkerLights
    {
        get
        {
            return leftBlinkerLights;
        }
    }

    public Light[] RightBlinkerLights
    {
        get
        {
            return rightBlinkerLights;
        }
    }

    public Light[] RearGearLights
    {
        get
        {
            return rearGearLights;
        }
    }
    public Light[] BrakeLights
    {
        get
        {
            return brakeLights;
        }
    }
    public Light[] RearEmergencyLights
    {
        get
        {
            return rearEmergencyLights;
        }
    }
    public Light[] RotatingLights
    {
        get
        {
            return rotatingLights;
        }
    }

    public Light[] FrontWorkLights
    {
        get
        {
            return frontWorkLights;
        }
    }

    public Light[] BackWorkLights
    {
        get
        {
            return backWorkLights;
        }
    }


    public float BlinkTime
    {
        get
        {
            return blinkTime;
        }
    }


    /// <summary>
    /// Defaults to 0.5 unless set in the inspector; read through BlinkTime.
    /// </summary>
    public float blinkTime = 0.5f;
}
