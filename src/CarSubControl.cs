/*
 * Per-car behaviour base that owns its own action set, engine and exhaust, and ties them to one
 * car controller. init hands the controller to the engine and exhaust and starts engine timings at
 * zero. Subclasses drive each frame by calling feedInputActions, onInputActions and updateFrame in
 * that order. Key E input is first copied into the local actions, then becomes an engine state
 * change or a broken-engine message, and last the engine timers, sounds and exhaust smoke advance.
 */
using UnityEngine;

namespace TCar
{
  /******************************************************************************/
  public class CarSubControl : MonoBehaviour
  {
    public  CarControl        cc;
    public  CarActions        actions  = new CarActions();
    public  CarEngine         engine   = new CarEngine();
    public  CarExhaust        exhaust  = new CarExhaust();
    /**************************************/
    public CarSubControl()
    {
    }
    /**************************************/
    public virtual void init(CarControl cc)
    {
      this.cc = cc;
      engine.init(cc);
      engine.initTimings(0);
      exhaust.init(cc);
    }
    /**************************************/
    public virtual void import(TCar.Save.SaveCar o)
    {
      // Loading a saved car only resets the engine; the save object itself is not read here.
      engine.reset();
    }
    /**************************************/
    public virtual void update(CarActions ca)
    {
    }
    /**************************************/
    public virtual void feedInputActions(CarActions ca)
    {
      // Clearing first means a key press lasts only the frame it arrives in, and input is copied
      // only while the car is taken.
      actions.clear();
      if (cc.taken)
      {
        actions.keyE.down         |= ca.keyE.down;
      }
    }
    /**************************************/
    public virtual void onInputActions()
    {
      if (actions.keyE.down > 0)
      {
        // Only a Normal car can toggle its engine; any other state just shows the broken-engine
        // message.
        if (cc.state == CarState.Normal)
        {
          engine.stateChange = true;
        }
        if (cc.state != CarState.Normal)
        {
          GuiText.pop(GuiText.Text.EngineBroken);
        }
      }
    }
    /**************************************/
    public virtual void updateFrame()
    {
      engine.updateStateEves();
      engine.updateTimer();
      engine.updateSounds();
      exhaust.updateSmokes();
    }
    /**************************************/
    public virtual void updateBanner()
    {
      cc.banner.updateText();
    }
  }
}
