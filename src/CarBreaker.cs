/*
 * Breaks a car into physical debris and restores it afterwards. shatter clones the car's model
 * under this object, gives each listed part of the clone's Complex child a debris layer, a
 * Rigidbody and a collider, and then hides the original car. explode pushes those parts apart and
 * marks the car Exploded, cleanDebris destroys the clone, and recreateCar brings the original back
 * with full health and fuel. The car control, the clone and the debris list are shared fields set
 * by shatter and read by the later calls, so shatter has to run first; a single instance is
 * reachable through the static o.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TCar.Save;

namespace TCar
{
public class CarBreaker : MonoBehaviour
{
    /// <summary>
    /// Filled from CarsControl in init; no method shown here reads it.
    /// </summary>
    public Transform       cars;
    /// <summary>
    /// Clone made by copyCar; every debris part stays parented inside it, so destroying it removes
    /// all debris at once.
    /// </summary>
    public Transform       car;
    /// <summary>
    /// The clone's "Complex" child; detach and destroy look up every part path relative to it.
    /// </summary>
    public Transform       complex;
    /// <summary>
    /// Car being broken, stored by shatter and then reused by explode and recreateCar.
    /// </summary>
    public CarControl      cc;
    public int             layerDebris;
    /// <summary>
    /// Parts turned into rigid bodies by detach; explode does nothing while this is empty.
    /// </summary>
    public List<Transform> debris;

    public static CarBreaker o;

    // Methods ----------------------------------------
    void Awake()
    {
        // Last instance to wake becomes the shared one, which other code reaches through o.
        o = this;
    }

    /// <summary>
    /// Must run before shatter, because shatter clears debris and detach writes layerDebris.
    /// </summary>
    public void init()
    {
        cars = CarsControl.o.carsTm;
        debris = new List<Transform>();
        layerDebris = LayerMask.NameToLayer("Debris");
    }

    public void cleanDebris()
    {
        // Destroying the clone also destroys the detached parts, because detach never reparents
        // them. Debris keeps its references until the next shatter clears it.
        Destroy(car.gameObject);
    }

    /// <summary>
    /// Reverses shatter on the original car, which shatter only deactivated: preset 2 sets both
    /// health values to 1.0 and the fuel level to a full tank.
    /// </summary>
    public void recreateCar()
    {
        // resetAI
        cc.state = CarState.Normal;

        // reset health
        cc.health.setValues(2);
        cc.tank.fuel.level       = 1.0f;
        // Raises the stats flag so the health values are picked up again.
        cc.stats.healthDirty     = true;

        // show car
        cc.gameObject.SetActive(true);
    }

    public void setGravityTime(float gravityScale, float timeScale)
    {
        SceneControl.o.setGravity(gravityScale);
        // Time.timeScale is global, so this changes the speed of the whole game and not only of
        // the debris.
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// Order matters: the clone is taken while the original is still active and intact, and only
    /// afterwards is the original hidden.
    /// </summary>
    public void shatter(CarControl cc)
    {
        this.cc = cc;

        debris.Clear();
        copyCar();
        detachParts();

        cc.gameObject.SetActive(false);
    }

    public void explode(float force, float radius, float vscale)
    {
        // Guards against explode running before shatter has produced any parts.
        if (debris.Count > 0)
        {
            cc.setState(CarState.Exploded);
            addForces(force, radius, vscale);
        }
    }

    /// <summary>
    /// For each part that has a Rigidbody, first scales its current velocity by vscale, then
    /// applies an impulse explosion. Each part gets its own random centre in the car's horizontal
    /// plane.
    /// </summary>
    void addForces(float force, float radius, float vscale)
    {
        for (int i = 0; i < debris.Count; i++)
        {
            Rigidbody rbody = debris[i].GetComponent<Rigidbody>();
            if (rbody != null)
            {
                Transform tm = car.transform;
                // insideUnitCircle.normalized is a unit direction, so every centre lies on a
                // circle of radius 0.5 around the clone. For example, xz = (0.5, 0) puts the
                // centre half a unit to the car's right.
                Vector2 xz   = UnityEngine.Random.insideUnitCircle.normalized * 0.5f;
                Vector3 pos  = tm.position + tm.forward * xz.y + tm.right * xz.x;

                rbody.velocity = rbody.velocity * vscale;
                // Each impulse uses a -0.1 upwards modifier, and parts farther than radius from
                // their centre get no push.
                rbody.AddExplosionForce(force, pos, radius, -0.1f, 
                    ForceMode.Impulse);
            }
        }
    }

    public void copyCar()
    {
        // Instantiate copies the whole hierarchy of the car's model, so the clone matches the
        // car's current pose.
        car           = Instantiate(cc.gob.transform);
        car.name      = cc.gob.name;
        car.transform.parent = this.transform;

        // Null if the model has no Complex child, and then detach would fail on every lookup.
        complex = car.Find("Complex");
    }

    /// <summary>
    /// Paths missing from the model are skipped by detach. The collider type given for each path is
    /// used only when the part has no collider yet.
    /// </summary>
    public void detachParts()
    {
        // Car
        detach("LightsF/L10",      typeof(BoxCollider));
        detach("LightsF/L11",      typeof(BoxCollider));
        detach("LightsF/L20",      typeof(BoxCollider));
        detach("LightsF/L21",      typeof(BoxCollider));

        detach("LightsB/L10",      typeof(BoxCollider));
        detach("LightsB/L11",      typeof(BoxCollider));
        detach("LightsB/L12",      typeof(BoxCollider));
        detach("LightsB/L20",      typeof(BoxCollider));
        detach("LightsB/L21",      typeof(BoxCollider));
        detach("LightsB/L22",      typeof(BoxCollider));

        detach("Doors/Piv1/Door1", typeof(BoxCollider));
        detach("Doors/Piv2/Door2", typeof(BoxCollider));
        detach("Body/Roof",        typeof(BoxCollider));
        detach("Body/Struts/S01",  typeof(BoxCollider));
        detach("Body/Struts/S02",  typeof(BoxCollider));
        detach("Body/Struts/S03",  typeof(BoxCollider));
        detach("Body/Struts/S04",  typeof(BoxCollider));
        detach("Body/Struts/S05",  typeof(BoxCollider));
        detach("Body/Struts/S06",  typeof(BoxCollider));
        detach("Body/Struts/S07",  typeof(BoxCollider));
        detach("Body/Struts/S08",  typeof(BoxCollider));
        detach("Body/Struts/S09",  typeof(BoxCollider));
        detach("Body/Struts/S10",  typeof(BoxCollider));
        detach("Body/Struts/S11",  typeof(BoxCollider));
        detach("Body/Struts/S12",  typeof(BoxCollider));
        detach("Body/Struts/S13",  typeof(BoxCollider));
        detach("Body/Struts/S14",  typeof(BoxCollider));
        detach("Body/Windows/W01", typeof(BoxCollider));
        detach("Body/Windows/W02", typeof(BoxCollider));
        detach("Body/Windows/W03", typeof(BoxCollider));
        detach("Body/Windows/W04", typeof(BoxCollider));

        detach("Frame/Hood1",     typeof(BoxCollider));
        detach("Frame/Hood2",     typeof(MeshCollider));
        detach("Frame/Hood3",     typeof(MeshCollider));
        detach("Frame/Container", typeof(BoxCollider));
        detach("Frame/Joint",     typeof(BoxCollider));
        detach("Frame/Chassis1",  typeof(BoxCollider));
        detach("Frame/Chassis2",  typeof(MeshCollider));
        detach("Frame/Chassis3",  typeof(MeshCollider));
        detach("Frame/Chassis4",  typeof(MeshCollider));
        detach("Frame/Chassis5",  typeof(MeshCollider));
        detach("Frame/Chassis6",  typeof(MeshCollider));
        detach("Frame/Bumper1",   typeof(BoxCollider));
        detach("Frame/Bumper2",   typeof(BoxCollider));
        detach("Frame/Bumper3",   typeof(BoxCollider));
        detach("Frame/Bumper4",   typeof(BoxCollider));
        detach("Frame/Bumper5",   typeof(BoxCollider));
        detach("Frame/Bumper6",   typeof(BoxCollider));

        detach("Seats/S01",       typeof(MeshCollider));
        detach("Seats/S02",       typeof(MeshCollider));
        detach("Seats/S03",       typeof(MeshCollider));
        detach("Seats/S04",       typeof(MeshCollider));
        detach("Seats/S05",       typeof(MeshCollider));
        detach("Seats/S06",       typeof(MeshCollider));
        detach("Seats/S07",       typeof(MeshCollider));
        detach("Seats/S08",       typeof(MeshCollider));
        detach("Seats/S09",       typeof(MeshCollider));
        detach("Seats/S10",       typeof(MeshCollider));

        detach("Wheels/WheelFL",  typeof(SphereCollider));
        detach("Wheels/WheelFR",  typeof(SphereCollider));
        detach("Wheels/WheelBL",  typeof(SphereCollider));
        detach("Wheels/WheelBR",  typeof(SphereCollider));

        detach("Exhaust/Pipe",    typeof(MeshCollider));

        // The banner and the headlight's Light object are removed from the clone instead of being
        // kept as debris.
        destroy("Banner");
        destroy("LightsF/Light");
    }

    /// <summary>
    /// Keeps a part's existing Rigidbody and collider. Otherwise it adds a Rigidbody and a collider
    /// of cotype, for example a SphereCollider for the wheels.
    /// </summary>
    void detach(string name, Type cotype)
    {
        Transform tm = complex.Find(name);
        if (tm != null)
        {
            debris.Add(tm);

            GameObject gob  = tm.gameObject;
            gob.layer       = layerDebris;
      
            var rbody = gob.GetComponent<Rigidbody>();
            var colli = gob.GetComponent<Collider>();

            if (rbody == null)
            {
                gob.AddComponent<Rigidbody>();
            }
            if (colli == null)
            {
                gob.AddComponent(cotype);
            }

            // Re-reads the collider because one may have just been added. Unity only lets a
            // MeshCollider collide under a non-kinematic Rigidbody when it is convex.
            colli = gob.GetComponent<Collider>();
            if (colli is MeshCollider)
            {
                (colli as MeshCollider).convex = true;
            }
        }
    }

    void destroy(string name)
    {
        Transform tm = complex.Find(name);
        if (tm != null)
        {
            Destroy(tm.gameObject);
        }
    }

    /// <summary>
    /// Removes every collider on the Complex object itself, not on its children; cotype is not
    /// used.
    /// </summary>
    void destroy(Type cotype)
    {
        Transform tm = complex;
        if (tm != null)
        {
            Collider[] ccols = tm.GetComponents<Collider>();
            for (int i = 0; i < ccols.Length; i++)
                Destroy(ccols[i]);
        }
    }
}
}
