/*
 * Small-car variant of the per-car behaviour. After base setup it assigns its own start, idle,
 * stop and braking sounds and a pitch range of 1.0 to 1.6. Each update runs the base input copy,
 * input handling and frame update.
 */
using UnityEngine;

namespace TCar
{
  /******************************************************************************/
  public class MiniControl : CarSubControl
  {
    /**************************************/
    public MiniControl()
    {
    }
    /**************************************/
    public override void init(CarControl cc)
    {
      base.init(cc);
      engine.initSounds(Sound.MiniMotorStart11, Sound.MiniMotorStart12, Sound.MiniMotorIdling10, Sound.MiniMotorIdling10, Sound.MiniMotorStop10, Sound.MiniMotorBraking10);
      engine.setPitches(1.0f, 1.6f);
    }
    /**************************************/
    public override void import(TCar.Save.SaveCar o)
    {
      base.import(o);
    }
    /**************************************/
    public override void update(CarActions ca)
    {
      // This order matters: onInputActions reads the actions that feedInputActions just filled,
      // and the engine update then applies the resulting state change.
      base.feedInputActions(ca);
      base.onInputActions();
      base.updateFrame();
    }
  }
}
