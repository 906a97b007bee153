/*
 * Snapshots the camera, body motion, guy movement, bus trips and smoke items for a save.
 * SaveTransform is the shared piece: the camera, every SaveBodyKinex and every smoke item store
 * their transform through it. SaveBodyKinex adds the rigidbody's center of mass, drags and
 * velocities. The other classes copy their part's fields and keep some live objects, such as the
 * bus stations and the smoke source, as references.
 */
using System;
using UnityEngine;

namespace TCar.Save {
// --- camera, bodies, guys and smokes --------------------------------

    [Serializable]
    public class SaveCam {

        public SaveTransform tm = new SaveTransform();

        public void export( CameraControl o, GameType type ) {
            // Only the main camera's transform is stored.
            tm.export( o.mainCam.tm );
        }
    }

    [Serializable]
    public class SaveTransform {

        public Vector3 position;
        public Quaternion rotation;
        public Vector3 locScale;

        /// <summary>
        /// Position and rotation are taken in world space while scale is local, as the Transform
        /// reports them.
        /// </summary>
        public void export( Transform o ) {
            position = o.position;
            rotation = o.rotation;
            locScale = o.localScale;
        }
    }

    [Serializable]
    public class SaveBodyKinex {

        [Serializable]
        public class Body {
            public Vector3 centerMass;
            public float drag, dragA;
            public Vector3 velocity, velocityA;
        }

        public SaveTransform tm = new SaveTransform();
        public Body rb = new Body();

        public void export( BodyKinetics o ) {
            // Reads the BodyKinetics rigidbody once; the center of mass, linear and angular drag
            // and both velocities are copied as values.
            Rigidbody r = o.rb;
            tm.export( o.tm );
            rb.centerMass = r.centerOfMass;
            rb.drag = r.drag;
            rb.dragA = r.angularDrag;
            rb.velocity = r.velocity;
            rb.velocityA = r.angularVelocity;
        }
    }

    [Serializable]
    public class SaveGuyMove {

        public bool hits;
        public float scale;
        public GuyMoveState state;
        public Vector3 foreSpeed, turnSpeed, posLast;

        public void export( GuyMove o ) {
            hits = o.hits;
            scale = o.scale;
            state = o.state;
            foreSpeed = o.foreSpeed;
            turnSpeed = o.turnSpeed;
            posLast = o.posLast;
        }
    }

    [Serializable]
    public class SaveBusTrip {

        public bool onBusDoorSill, inBusStopRange;
        /// <summary>
        /// Both bus stops are kept as references to their live controls.
        /// </summary>
        public BusStationControl bstop1, bstop2;
        public float timestamp;

        public void export( GuyBusTrip o ) {
            onBusDoorSill = o.onBusDoorSill;
            inBusStopRange = o.inBusStopRange;
            bstop1 = o.bstop1;
            bstop2 = o.bstop2;
            timestamp = o.timestamp;
        }
    }

    [Serializable]
    public class SaveSmokeItem {

        public float speed, spread, radS, radSm, radD, rangeD;
        public Vector3 vel, rot, dirD;
        public Color color, srenColor, mateColor;
        public SmokeType type;
        public GameObject source;
        public SmokeState state;
        public int active;
        public SaveTransform tm = new SaveTransform();

        public void export( SmokeItem o ) {
            speed = o.speed;
            spread = o.spread;
            radS = o.radS;
            radSm = o.radSm;
            radD = o.radD;
            rangeD = o.rangeD;
            vel = o.vel;
            rot = o.rot;
            dirD = o.dirD;
            color = o.color;
            // Each color is copied only when its renderer or material exists; otherwise the field
            // keeps the value it had.
            if( o.sren != null ) srenColor = o.sren.color;
            if( o.mate != null ) mateColor = o.mate.color;
            type = o.type;
            source = o.source;
            // state comes from the item's state machine sm.
            state = o.sm.state;
            // Active is stored as 1 or 0 here, unlike the -1 that coins and goods use for
            // inactive.
            active = o.go.activeSelf ? 1 : 0;
            tm.export( o.go.transform );
        }
    }
}
