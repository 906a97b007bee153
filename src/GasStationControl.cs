/*
 * Tracks which cars are inside a gas station's trigger volume and flags their tanks as connected
 * while they stay. Trigger enter and exit call setAction with +1 or -1. Only colliders that carry
 * a CarTrigger count, and the car comes from that trigger. init must run before any trigger or
 * import, because it creates the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TCar
{
  /******************************************************************************/
  public class GasStationControl : MonoBehaviour
  {
    public  int               index;
    public  List<CarControl>  cars;
    /**************************************/
    public void init(int index)
    {
      this.index = index;
      cars       = new List<CarControl>();
      reset();
    }
    /**************************************/
    public void reset()
    {
      cars.Clear();
    }
    /**************************************/
    public void import(TCar.Save.SaveGasStation o)
    {
      reset();
      for (int i = 0; i < o.cars.Length; i++)
      {
        // The saved list replaces the current one, but the tank connected flags of these cars are
        // not set here.
        cars.Add(o.cars[i]);
      }
    }
    /**************************************/
    void OnTriggerEnter(Collider other)
    {
      setAction(other, 1);
    }
    /**************************************/
    void OnTriggerExit(Collider other)
    {
      setAction(other, -1);
    }
    /**************************************/
    void setAction(Collider co, int action)
    {
      CarTrigger trigger = co.GetComponent<CarTrigger>();
      if (trigger != null)
      {
        CarControl fcar = trigger.cc;
        // Entering adds a car only once even if several of its colliders enter; leaving removes
        // and disconnects it on the first exit.
        if ((action > 0) && !cars.Contains(fcar))
        {
          cars.Add(fcar);
          fcar.tank.connected = true;
        }
        if (action < 0)
        {
          cars.Remove(fcar);
          fcar.tank.connected = false;
        }
      }
    }
  }
}
