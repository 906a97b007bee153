/*
 * Holds the fuel, cargo and health figures for a car, each group with its own dirty flag. init and
 * import raise all three flags, and import first copies every figure from the save.
 */
using System;
using UnityEngine;
using TCar.Save;

namespace TCar
{
[Serializable]
public class CarStats
{
    public float       fuelNow;
    public float       fuelCapacity;
    public float       fuelConsumption;
    public bool        fuelDirty;

    public float       cargoLoaded;
    public float       cargoCapacity;
    public bool        cargoDirty;

    /// <summary>
    /// No method shown here writes the health values except import; recreateCar in CarBreaker only
    /// raises healthDirty.
    /// </summary>
    public float       healthGear;
    public float       healthBody;
    public float       healthPower;
    public bool        healthDirty;

    // Methods --------------------------------
    public void init()
    {
        setDirty();
    }

    public void setDirty()
    {
        fuelDirty    = true;
        cargoDirty   = true;
        healthDirty  = true;
    }

    public void import(SaveStats o)
    {
        fuelNow         = o.fuelNow;
        fuelCapacity    = o.fuelCapacity;
        fuelConsumption = o.fuelConsumption;

        cargoLoaded     = o.cargoLoaded;
        cargoCapacity   = o.cargoCapacity;

        healthGear      = o.healthGear;
        healthBody      = o.healthBody;
        healthPower     = o.healthPower;

        fuelDirty    = true;
        cargoDirty   = true;
        healthDirty  = true;
    }
}
}
