using UnityEngine;

namespace TCar
{
    // the van: a mini's engine sounds, tuned lower, and its banner
    public class VanControl : CarSubControl
    {
        public override void init(CarControl cc) {
            base.init(cc);
            engine.initSounds(Sound.MiniMotorStart11, Sound.MiniMotorStart12, Sound.MiniMotorIdling10, Sound.MiniMotorIdling10, Sound.MiniMotorStop10, Sound.MiniMotorBraking10);
            engine.setPitches(0.8f, 1.3f);
        }
        public override void update(CarActions ca) {
            feedInputActions(ca);
            onInputActions();
            updateFrame();
            updateBanner();
        }
    }
}
