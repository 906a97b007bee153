/*
 * Snapshots the parts of a car for a save, with one serializable class per live part. Each export
 * copies plain values from its part. The composed classes hand off to nested snapshots: SaveMotion
 * for its fore and turn axes, SaveGoal for its drift and SaveHealth for its gear and body hearts.
 * Nested holders such as Lights, Switch, Fuel and Pump are filled field by field rather than
 * pointing at the part's own sub-objects. SaveBanner and SaveEngine carry no data.
 */
using System;
using UnityEngine;

namespace TCar.Save {
// --- the parts of a car that SaveCar holds ---------------------------

    [Serializable]
    public class SaveStats {

        /// <summary>
        /// Holds fuel and cargo as level, capacity and rate, plus three health values; SaveTank and
        /// SaveHealth keep their own, more detailed copies.
        /// </summary>
        public float fuelNow, fuelCapacity, fuelConsumption;
        public float cargoLoaded, cargoCapacity;
        public float healthGear, healthBody, healthPower;

        public void export( CarStats o ) {
            fuelNow = o.fuelNow;
            fuelCapacity = o.fuelCapacity;
            fuelConsumption = o.fuelConsumption;
            cargoLoaded = o.cargoLoaded;
            cargoCapacity = o.cargoCapacity;
            healthGear = o.healthGear;
            healthBody = o.healthBody;
            healthPower = o.healthPower;
        }
    }

    [Serializable]
    public class SaveMotion {

        /// <summary>
        /// One SaveMotionAxis per axis, created here so export can fill both.
        /// </summary>
        public SaveMotionAxis fore = new SaveMotionAxis();
        public SaveMotionAxis turn = new SaveMotionAxis();

        public void export( CarMotion o ) {
            fore.export( o.fore );
            turn.export( o.turn );
        }
    }

    [Serializable]
    public class SaveMotionAxis {

        public float speed;
        /// <summary>
        /// limit is a Vector2 and is copied as a value together with the current speed and the
        /// target speed.
        /// </summary>
        public Vector2 limit;
        public bool agile;
        public float speedAim;

        public void export( CarMotionAxis o ) {
            speed = o.speed;
            limit = o.limit;
            agile = o.agile;
            speedAim = o.speedAim;
        }
    }

    [Serializable]
    public class SaveDevices {

        [Serializable]
        public class Lights {
            public bool headLightOn, brakeLightOn;
        }

        /// <summary>
        /// One Switch class serves all four on/off devices: sound, smoke, engine and brakes.
        /// </summary>
        [Serializable]
        public class Switch {
            public bool isOn;
        }

        public bool autoCruise;
        public Lights lights = new Lights();
        public Switch sound = new Switch(), smoke = new Switch();
        public Switch engine = new Switch(), brakes = new Switch();

        /// <summary>
        /// Copies each flag into this object's own Lights and Switch instances instead of keeping
        /// the car's device objects.
        /// </summary>
        public void export( CarDevices o ) {
            autoCruise = o.autoCruise;
            lights.headLightOn = o.lights.headLightOn;
            lights.brakeLightOn = o.lights.brakeLightOn;
            sound.isOn = o.sound.isOn;
            smoke.isOn = o.smoke.isOn;
            engine.isOn = o.engine.isOn;
            brakes.isOn = o.brakes.isOn;
        }
    }

    [Serializable]
    public class SaveDriving {

        [Serializable]
        public class Direction {
            public CarCanChange canChange;
            public CarDirections favored;
            public string favoredText;
        }

        public CarDriveQuality quality;
        public float calmSince;
        public Vector2 curving;
        public Direction direction = new Direction();

        /// <summary>
        /// The Direction holder is filled field by field, so the snapshot does not share the car's
        /// direction object.
        /// </summary>
        public void export( CarDriving o ) {
            quality = o.quality;
            calmSince = o.calmSince;
            curving = o.curving;
            direction.canChange = o.direction.canChange;
            direction.favored = o.direction.favored;
            direction.favoredText = o.direction.favoredText;
        }
    }

    [Serializable]
    public class SaveGoal {

        public bool update;
        public SaveGoalDrift drift = new SaveGoalDrift();

        /// <summary>
        /// update is copied directly, and the drift numbers go through SaveGoalDrift.
        /// </summary>
        public void export( CarGoal o ) {
            update = o.update;
            drift.export( o.drift );
        }
    }

    [Serializable]
    public class SaveGoalDrift {

        public float time, now, sum, count;
        public float avg0, avg1;

        public void export( CarGoalDrift o ) {
            time = o.time;
            now = o.now;
            sum = o.sum;
            count = o.count;
            avg0 = o.avg0;
            avg1 = o.avg1;
        }
    }

    // the banner's text is made again from its car by CarBanner.updateText
    [Serializable]
    public class SaveBanner {

        public void export( CarBanner o ) { }
    }

    [Serializable]
    public class SaveTank {

        [Serializable]
        public class Fuel {
            public float level, capacity, consumption;
        }

        [Serializable]
        public class Pump {
            public float pos, vel;
        }

        /// <summary>
        /// Both state values come from the tank's state machine sm, not from the tank itself.
        /// </summary>
        public CarTank.State state, stateC;
        public bool connected, filling;
        public Fuel fuel = new Fuel();
        public Pump pump = new Pump();

        /// <summary>
        /// Flattens the tank into its states, two flags and the Fuel and Pump copies; the pump
        /// keeps both its position and its velocity.
        /// </summary>
        public void export( CarTank o ) {
            state = o.sm.state;
            stateC = o.sm.stateC;
            connected = o.connected;
            filling = o.filling;
            fuel.level = o.fuel.level;
            fuel.capacity = o.fuel.capacity;
            fuel.consumption = o.fuel.consumption;
            pump.pos = o.pump.pos;
            pump.vel = o.pump.vel;
        }
    }

    [Serializable]
    public class SaveHealth {

        [Serializable]
        public class Heart {

            /// <summary>
            /// Each Heart copies one CarHeart: its number, value and valueO, and fi, fcount, fx,
            /// ftime, fival and state as they stand.
            /// </summary>
            public int no;
            public float value, valueO;
            public int fi, fcount;
            public float fx, ftime, fival;
            public CarHeart.State state;

            public void export( CarHeart o ) {
                no = o.no;
                value = o.value;
                valueO = o.valueO;
                fi = o.fi;
                fcount = o.fcount;
                fx = o.fx;
                ftime = o.ftime;
                fival = o.fival;
                state = o.state;
            }
        }

        public int broken;
        public Heart gear = new Heart();
        public Heart body = new Heart();

        /// <summary>
        /// Only the gear and body hearts are exported, each through Heart.export, next to the
        /// broken count.
        /// </summary>
        public void export( CarHealth o ) {
            broken = o.broken;
            gear.export( o.gear );
            body.export( o.body );
        }
    }

    [Serializable]
    public class SaveCoMass {

        /// <summary>
        /// The shift and scale vectors are copied along with the myOld and myNew strings as they
        /// are.
        /// </summary>
        public Vector3 shift, scale;
        public string myOld, myNew;

        public void export( CarCoMass o ) {
            shift = o.shift;
            scale = o.scale;
            myOld = o.myOld;
            myNew = o.myNew;
        }
    }

    // CarEngine.import only resets the engine: nothing of it is saved
    [Serializable]
    public class SaveEngine { }
}
