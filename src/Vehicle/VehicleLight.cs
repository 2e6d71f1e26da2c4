/*
 * DoSetMethod samples the condition and, only when the result changed or when forced, stores it
 * and calls setMethod with the light's id. SetLights and SetShader then apply CurrentStatus to the
 * lamps and the materials. Blink alternates both without touching CurrentStatus, and isEnabled
 * gates the lamps but not the shader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LightID = VehicleLightsController.LightID;

// One vehicle light: its on condition, its lamps and the shader property it switches.
public class VehicleLight
{
    private readonly LightID id;
    private readonly string shaderProperty;
    private readonly List<SkinnedMeshRenderer> renderers;
    private readonly Func<bool> condition;
    private readonly Action<LightID> setMethod;
    private readonly List<Light> lamps;
    /// <summary>
    /// This starts true, so the lamps can light until SetEnable(false) is called.
    /// </summary>
    private bool isEnabled = true;

    public VehicleLight(LightID id, string shaderProperty, List<SkinnedMeshRenderer> renderers, Func<bool> condition,
        Action<LightID> setMethod, List<Light> lamps)
    {
        this.id = id;
        this.shaderProperty = shaderProperty;
        this.renderers = renderers;
        this.condition = condition;
        this.setMethod = setMethod;
        this.lamps = lamps;
    }

    public bool CurrentStatus { get; private set; }

    public void DoSetMethod(bool force = false)
    {
        bool status = condition();
        // CurrentStatus starts false, so a first call whose condition is false does nothing unless
        // it is forced.
        if (status == CurrentStatus && !force)
            return;
        CurrentStatus = status;
        setMethod(id);
    }

    public void SetLights()
    {
        ShowLamps(CurrentStatus);
    }

    public void SetShader()
    {
        ShowShader(CurrentStatus);
    }

    public IEnumerator<float> Blink(float seconds)
    {
        // The loop never ends: it starts on and flips each step. With seconds 0.5 under
        // CoroutineService, the light is on at t, off at t+0.5 and on again at t+1 until the
        // caller stops it.
        for (bool on = true; ; on = !on)
        {
            ShowLamps(on);
            ShowShader(on);
            yield return seconds;
        }
    }

    public void Burst()
    {
        SetLights();
        SetShader();
    }

    public void SetEnable(bool enabled)
    {
        isEnabled = enabled;
        SetLights();
    }

    private void ShowLamps(bool on)
    {
        foreach (Light lamp in lamps)
            lamp.enabled = on && isEnabled;
    }

    private void ShowShader(bool on)
    {
        // An empty property name means the light has no shader part, so the renderers are left
        // untouched.
        if (shaderProperty == "")
            return;
        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            if (renderer.IsNull())
                continue;
            // sharedMaterials changes the material assets themselves, so every renderer that uses
            // them sees the value.
            foreach (Material material in renderer.sharedMaterials)
                if (material.IsNotNull())
                    material.SetFloat(shaderProperty, on ? 1f : 0f);
        }
    }
}
