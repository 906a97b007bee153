/*
 * Marks a collider object as part of a car: on Start it finds the nearest CarControl on itself or
 * a parent, which gas stations read on trigger contact.
 */
using UnityEngine;

namespace TCar
{
  /******************************************************************************/
  public class CarTrigger : MonoBehaviour
  {
    public CarControl cc;

    /**************************************/
    private void Start()
    {
      // find car upwards in hierarchy
      cc = gameObject.GetComponentInParent<CarControl>();
    }
  }
}
