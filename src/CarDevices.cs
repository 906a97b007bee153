/*
 * Holds the on/off state and levels of a car's lights, sound, smoke, engine and brakes. init finds
 * the headlight in the car's model and zeroes every device. import restores only the on/off flags
 * from a save, leaving levels, ranges and light references as init set them. CarDeviceLights swaps
 * renderer materials so headlight and brake light meshes show their lit or unlit look.
 */
using System;
using UnityEngine;

namespace TCar
{
[Serializable]
public class CarDevices
{
    public bool              autoCruise;
    public CarDeviceLights   lights = new CarDeviceLights();
    public CarDeviceEffect   sound  = new CarDeviceEffect();
    public CarDeviceEffect   smoke  = new CarDeviceEffect();
    public CarDeviceSensor   engine = new CarDeviceSensor();
    public CarDeviceSensor   brakes = new CarDeviceSensor();

    // ------------------------------------
    public void init(GameObject gob)
    {
        lights.reset(gob);
        // range is stored as (min, span): (1, 12) gives (1, 11) for sound and (0, 12) gives (0,
        // 12) for smoke.
        sound .reset(1.0f, 12.0f);
        smoke .reset(0.0f, 12.0f);
        engine.reset();
        brakes.reset();
    }

    public void import(Save.SaveDevices o)
    {
        autoCruise = o.autoCruise;

        lights.brakeLightOn = o.lights.brakeLightOn;
        lights.headLightOn  = o.lights.headLightOn;

        sound.isOn          = o.sound.isOn;
        smoke.isOn          = o.smoke.isOn;

        engine.isOn         = o.engine.isOn;
        brakes.isOn         = o.brakes.isOn;
    }
}

[Serializable]
public class CarDeviceLights
{
    public bool           headLightOn;
    public bool           brakeLightOn;
    public Light          headLight;
    public CarDeviceLight[] headLights;
    public CarDeviceLight[] brakeLights;

    // -----------------------------------
    public void reset(GameObject autoGob)
    {
         // Throws if the model has no Complex/LightsF/Light child or that child has no Light
         // component.
         var l = autoGob.transform.FindChild("Complex/LightsF/Light");
         headLight = l.GetComponent<Light>();

        headLightOn  = false;
        brakeLightOn = false;
    }

    /// <summary>
    /// Brake lights show lit only when the pedal is exactly 1.0, so a half-pressed pedal of 0.5
    /// leaves them unlit; headlights follow headLightOn.
    /// </summary>
    public void updateMaterials(float brakePedal)
    {
        bool hlon = headLightOn;
        bool blon = brakePedal == 1.0f;

        for (int i = 0; i < headLights.Length; i++)
        {
 	        headLights[i].updateMaterial(hlon);
        }
        for (int i = 0; i < brakeLights.Length; i++)
        {
 	        brakeLights[i].updateMaterial(blon);
        }
    }
}

[Serializable]
public class CarDeviceLight
{
    public Material        materialOn;
    public Material        materialOff;

    public MeshRenderer renderLeft;
    public MeshRenderer renderRight;

    /// <summary>
    /// Both renderers get the same material. Each one is assigned only when it differs, so calling
    /// this every frame writes nothing while the state holds.
    /// </summary>
    public void updateMaterial(bool lon)
    {
        if (lon)
        {
            if (renderLeft.sharedMaterial != materialOn)
                renderLeft.sharedMaterial = materialOn;

            if (renderRight.sharedMaterial != materialOn)
                renderRight.sharedMaterial = materialOn;
        }
        else
        {
            if (renderLeft.sharedMaterial != materialOff)
                renderLeft.sharedMaterial = materialOff;

            if (renderRight.sharedMaterial != materialOff)
                renderRight.sharedMaterial = materialOff;
        }
    }
}

[Serializable]
public class CarDeviceEffect
{
    public bool    isOn;
    public float   level;
    /// <summary>
    /// x is the lower bound and y the width above it, as written by reset.
    /// </summary>
    public Vector2 range;

    public void reset(float rangeMin, float rangeMax)
    {
        isOn  = false;
        level = 0.0f;
        range = new Vector2(rangeMin, rangeMax - rangeMin);
    }
}

[Serializable]
public class CarDeviceSensor
{
    public bool  isOn;
    public bool  wasOn;
    public float pedal;
    public float volume;
    public float pitch;
    public float foreSpeed;

    // -------------------------------
    public void reset()
    {
        isOn      = false;
        wasOn     = false;
        pedal     = 0.0f;
        volume    = 0.0f;
        // Pitch resets to 1, the neutral playback rate, while the other values reset to zero.
        pitch     = 1.0f;
        foreSpeed = 0;
    }
}
}
