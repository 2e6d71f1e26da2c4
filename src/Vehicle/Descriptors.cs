/*
 * Declares marker components for a vehicle's mesh, rotating-light containers, handlebar and
 * handlebar elements, managers whose Initialize only logs, and a helper that moves the handlebar
 * element transforms under the handlebar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

// Vehicle descriptors, handlebar light placement and the vehicle's small managers.
public class VehicleMeshDescriptor : MonoBehaviour
{
    public SkinnedMeshRenderer mainSkinnedMesh;
}

public class SelectionRotatingLightContainerDescriptor : MonoBehaviour
{
    public List<Transform> selectionRotatingLightContainers;
}

public class HandlebarDescriptor : MonoBehaviour
{
}

public class HandlebarElementsDescriptor : MonoBehaviour
{
    public Transform[] elements;
}

public static class VehicleLightsUtils
{
    /// <summary>
    /// Each delegate is called once. If either descriptor is null or destroyed, nothing moves.
    /// SetParent keeps each element's world position because worldPositionStays defaults to true.
    /// </summary>
    public static void PositionHandlebarLights(Func<HandlebarDescriptor> handlebar, Func<HandlebarElementsDescriptor> elements)
    {
        HandlebarDescriptor bar = handlebar();
        HandlebarElementsDescriptor descriptor = elements();
        if (bar.IsNull() || descriptor.IsNull())
            return;
        foreach (Transform element in descriptor.elements)
            element.SetParent(bar.transform);
    }
}

public class VehicleInteriorManager : IInitializable
{
    /// <summary>
    /// The log uses the runtime type, so a subclass logs its own name.
    /// </summary>
    public void Initialize() => Debug.Log(GetType().Name + " initialized");
}

public class VehicleWiperManager : MonoBehaviour, IInitializable
{
    public void Initialize() => Debug.Log(GetType().Name + " initialized");
}

public class VehicleWiperManagerAnimation : MonoBehaviour, IInitializable
{
    public void Initialize() => Debug.Log(GetType().Name + " initialized");
}

public class NetworkPhysicsManager : MonoBehaviour, IInitializable
{
    public void Initialize() => Debug.Log(GetType().Name + " initialized");
}
