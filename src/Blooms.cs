/*
 * Declares GuiBlooms, an empty MonoBehaviour type, and BloomMask, a holder of six boolean category
 * flags.
 */
using UnityEngine;


namespace TCar
{
  public class GuiBlooms : MonoBehaviour
  { // This 'MonoBehaviour' is Important !
  }//GuiBlooms


  public class BloomMask
  {
    public bool isAny;
    public bool isHome;
    public bool isResids;
    public bool isPerson;
    public bool isPersonCar;
    public bool isCar;
  }//BloomMask
}
