/*
 * Runs a timed blast effect around one car, driven by update() once per frame. transit() steps a
 * Phase state machine. It advances on the ptime countdown, on the car's engine being off, and on
 * the lighting phase of Lumen. Along the way it starts a growing flash sphere, a torus shock ring
 * and a fume cloud. It also calls CarBreaker to shatter and explode the car and later rebuild it.
 * process() then advances whichever effects are live. Fumes clones templates held by Fabs, and
 * ShockImpact plays sounds and camera shakes through the static o, so init() must run before any
 * sequence starts.
 */
using UnityEngine;
namespace TCar{
// <Program nuke that smashes and crushes all the world>
public class CarNuker : MonoBehaviour {
    public bool   live;
    /// <summary>
    /// Phase timer in seconds. update moves it toward 0 from either side, so a positive duration
    /// counts down and the -1 left by stopReset climbs back to 0 after one second of updates.
    /// Mathf.MoveTowards lands exactly on 0, which the == 0 tests in transit rely on.
    /// </summary>
    public float  ptime;
    public Phase  phase;
   
    public Lumen  lumen = new Lumen();
    public Sphere sphere = new Sphere();
    public Torus  torus = new Torus();
    public Fabs   fabs = new Fabs();
    public Fumes  fumes = new Fumes();

    /// <summary>
    /// Set by startSequence; transit, waitReady and the blast helpers all read through it.
    /// </summary>
    public GameCar car;
    
    public Sound[] powDowns;
    public Sound[] powBooms;
    public Sound[] powFlashes;
    /// <summary>
    /// Filled by init. powCamHits is also played from ShockImpact through the static o.
    /// </summary>
    public Sound[] powCamHits;
    
    // <Singleton instance>
    public static CarNuker o;
    
    // >>>> CONSTRUCTION <<<<
    
    // <Create singleton>
    void Awake(){ o = this; }

    // <Initialize object>
    public void init(){
        lumen.init(transform.Find("Lumen"));
        // Fabs must be initialised before Fumes, because Fumes clones the first Fabs template when
        // it builds its pool.
        fabs.init(transform.Find("Fabs"));
        fumes.init(transform.Find("Fumes"), 100);
        // 16 rings by 8 segments. reface writes 16*8*6 = 768 indices into the mesh's existing
        // triangle array and resize writes 128 vertices, so the torus mesh must already hold at
        // least that many of each.
        torus.init(transform.Find("Torus/torus"), 16, 8);
        sphere.init(transform.Find("Sphere/sphere"));
        powDowns = new Sound[] {
            Sound.PowDownElectro, Sound.PowDownMelt2,
            Sound.PowDownSpace1, Sound.PowDownSpace2,
        };
        powBooms = new Sound[] {
            Sound.PowerBoom10, Sound.PowerBoom20,
            Sound.PowerBoom40, Sound.PowerBoom41,
        };
        powFlashes = new Sound[] {
            Sound.PowFlash01, Sound.PowFlash02, Sound.PowFlash03,
            Sound.PowFlash04, Sound.PowFlash05, Sound.PowFlash06,
            Sound.PowFlash07, Sound.PowFlash08, Sound.PowFlash09, 
            Sound.PowFlash10,
        };
        powCamHits = new Sound[] {
            Sound.PowCamHit1, Sound.PowCamHit2, Sound.PowCamHit3,
            Sound.PowCamHit4, Sound.PowCamHit5, Sound.PowCamHit6,
        };
        // Leaves the sequence in Off with ptime -1 and the lumen, sphere and torus idle. Fumes has
        // already reset itself in its own init.
        stopReset();
    }
    
    // >>>> ACTIONS <<<<
    
    // <Start nuking sequence>
    public void startSequence(GameCar car){
        // Only arms the timer and records the car. Phase is left as it is, so a run starts from
        // Off only after stopReset. With ptime 0, the next transit tests waitReady at once.
        live = true;
        ptime = 0;
        this.car = car;
    }
    
    // <Stop and reset nuking sequence>
    public void stopReset(){
        live = false;
        ptime = -1;
        phase = Phase.Off;
        lumen.stopReset();
        sphere.stopReset();
        torus.stopReset();
    }

    // >>>> SIMULATION <<<<
    
    // <Update nuking sequence>
    public void update(){
        float dt = Timing.dtime;
        // Transitions run before the effects tick, so anything a transition starts gets its first
        // update in the same frame. The timer is decremented last.
        transit();
        process(dt);
        ptime = Mathf.MoveTowards(ptime, 0, dt);
    }
    
    // <Process nuking sequence>
    public void process(float dt){
        // Each effect advances only while its own live flag is set. The torus clears its flag
        // itself when its energy runs out; the lumen, sphere and fumes stay live until stopNuke.
        if(lumen.live){ lumen.update(dt); }
        if(sphere.live){ sphere.update(dt); }
        if(torus.live){ torus.update(dt); }
        if(fumes.live){ fumes.update(dt); }
    }
    
    // >>> TRANSITIONS <<<
    
    // <Transit between nuking phases>
    void transit(){
        switch(phase){
            case Phase.Off:
                // Off waits for the timer to reach 0 and the car's engine to be off. Because
                // stopReset leaves ptime at -1, this can fire again about one second after a
                // finished run if update keeps being called.
                if(ptime == 0 && waitReady()){
                    lumen.startSequence();
                    Sounds.play(powDowns, 1, 5);
                    CameraControl.o.setCamSpiral(1, car);
                    CarBreaker.o.setGravityTime(0.320f, 1);
                    // The 3 second duration does not end BurnOut. The next step waits for the
                    // lumen to finish dimming from 1 to 0.45 at 0.25 per second, about 2.2
                    // seconds.
                    setPhase(Phase.BurnOut, 3);
                }
            break;
            case Phase.BurnOut:
                // Lumen phase 2 means the light has stopped dimming and begun flashing up to 2, so
                // the first blast is timed to the flash.
                if(lumen.phase == 2){
                    startNuke(1);
                    startExplo(1);
                    CarBreaker.o.setGravityTime(0.320f, 0.070f);
                    setPhase(Phase.PrimeBoom, 0);
                }
            break;
            case Phase.PrimeBoom:
                // The lumen enters phase 3 once the light peaks at 2, about 0.155 s later at 10
                // per second; this phase only waits for that.
                if(lumen.phase == 3){
                    setPhase(Phase.SecondBoom, 0);
                }
            break;
            case Phase.SecondBoom:
                // The lumen returns to phase 0 after the light decays from 2 back to 1 at 1 per
                // second, about one second. That return triggers the torus, the fumes and the
                // second explosion.
                if(lumen.phase == 0){
                    startNuke(2);
                    startExplo(2);
                    CarBreaker.o.setGravityTime(0.500f, 1);
                    // Halves the camera spiral's aspeed2 field in place.
                    CamSpiral.o.aspeed2 *= 0.5f;
                    // FireBall lasts 4 seconds of update time, counted by ptime.
                    setPhase(Phase.FireBall, 4);
                }
            break;
            case Phase.FireBall:
                if(ptime == 0){
                    // stopNuke ends with stopReset, so the phase is already back to Off before the
                    // car is rebuilt and the camera and gravity are restored.
                    stopNuke();
                    restoreCar();
                    CameraControl.o.setCamSpiral(0, car);
                    CarBreaker.o.setGravityTime(1, 1);
                }
            break;
        }
    }
    
    // <Check if ready for nuking>
    bool waitReady(){
        return (car.cc.sub.engine.state == EngineState.Off);
    }
    
    // <Start emission of energy towards camera>
    void startNuke(int phase){
        Vector3 org = getEpiCenter();
        if(phase == 1){
            // Sphere scale grows at 3 * 5 = 15 units per second toward 1000. Its alpha falls at
            // 0.8 * 0.8 = 0.64 per second, reaching zero after about 1.56 s. The sphere stays
            // active until stopNuke.
            sphere.start(org, 5);
            Sounds.play(powFlashes, 1, 5);
        }
        if(phase == 2){
            torus.start(org, 2);
            // Fume size follows the car radius as radius^0.8; for example, a radius of 2 gives a
            // scale of about 1.74.
            fumes.start(org, car.oi.radius);
            Sounds.play(powBooms, 1, 5);
        }
    }
    
    // <Start explosion of world parts>
    void startExplo(int phase){
        if(phase == 1){
            CarBreaker.o.shatter(car.cc);
            CarBreaker.o.explode(3, 2, 0);
        }
        if(phase == 2){
            CarBreaker.o.explode(2, 4, 0);
        }
    }

    // <Stop emission of energy towards camera>
    void stopNuke(){
        lumen.stopReset();
        sphere.stopReset();
        torus.stopReset();
        fumes.stopReset();
        stopReset();
    }
    
    // <Restore original car parts>
    void restoreCar(){
        // The rebuild happens only when the car is in the Exploded state. Debris is cleaned before
        // the car is recreated, and the centre of mass is then set again from cc.cmass.
        if(car.cc.state == CarState.Exploded){
            CarBreaker.o.cleanDebris();
            CarBreaker.o.recreateCar();
            car.cc.setCenterOfMass(car.cc.cmass);
        }
    }
    
    // <Set phase and phase timer>
    void setPhase(Phase phase, float duration){
        this.phase = phase;
        this.ptime = duration;
    }
    
    // <Return an energy emission org>
    Vector3 getEpiCenter(){
        // The emission origin sits 0.25 units above the car's position along its own up axis.
        return (car.cc.transform.position + (0.25f * car.cc.transform.up));
    }
    
    // <The nuking phases>
    public enum Phase {
        Off,
        BurnOut,
        PrimeBoom,
        SecondBoom,
        FireBall,
    }
    
// ======== NESTED CLASSES ======== 
    
    [System.Serializable]
    public class Lumen {
        public Transform tm;
        public bool live;
        /// <summary>
        /// Cycles 0 to 3: 1 dims, 2 flashes up, 3 decays, 0 holds at 1. CarNuker's transit reads it
        /// to time its blasts.
        /// </summary>
        public int phase;
        public Tween light = new Tween();
        public Sun sun = new Sun();
        public Sky sky = new Sky();
        
        public void init(Transform tm){
            this.tm = tm;
            sun.init();
            sky.init(GameObject.Find(GamePath.SkyRing).transform);
            stopReset();
        }
        
        public void startSequence(){
            live = true;
            phase = 0;
            light.set(1);
            // update(0) runs transit once with the light already reached, so by the time this
            // returns the phase is 1 and dimming has begun.
            update(0);
        }
        
        public void stopReset(){
            live = false;
            // Phase 3 with a reached light makes the update(0) below step straight into phase 0.
            // After stopReset the phase reads 0, the light sits at 1, and the tween is idle with
            // dir 0.
            phase = 3;
            light.set(1);
            update(0);
        }
        
        public void update(float dt){
            // transit runs before move, so a phase change happens on the update after the tween
            // hit its target.
            transit();
            light.move(dt);
            sun.update(light.value);
            sky.update(light.value);
        }
        
        void transit(){
            // Each case chains the next segment from the current value: dim 1 to 0.45 at 0.25/s,
            // rise to 2 at 10/s, then fall to 1 at 1/s. Finally it holds at 1 with dir 0, where
            // move leaves reached false and the cycle stops.
            if(light.reached){
                float max = 1;
                float val = light.value;
                switch(phase){
                    case 0: 
                        phase = 1;
                        light.set(val, 0.45f, 1, -1, 0.25f);
                    break;
                    case 1: 
                        phase = 2;
                        light.set(val, 0.45f, 2, +1, 10);
                    break;
                    case 2: 
                        phase = 3;
                        light.set(val, 1, 2, -1, 1);
                    break;
                    case 3: 
                        phase = 0;
                        light.set(max, 1, 1, 0, 0);
                    break;
                }
            }
        }
    
        [System.Serializable]
        public class Sun {
            public Transform tm;
            public Light solar;
            public Light ground;
            
            public void init(){
                solar = LightControl.o.solar.light;
                ground = LightControl.o.ground.light;
            }
            
            public void update(float lev){
                // Both scene lights take the same level, which goes above 1 during the flash.
                LightControl.o.solar.set(lev);
                LightControl.o.ground.set(lev);
            }
        }

        [System.Serializable]
        public class Sky {
            public Transform tm;
            public CamSky skyCam;
            public MeshRenderer[] quads;

            public void init(Transform tfm){
                tm = tfm;
                skyCam = CameraControl.o.skyCam;
                quads = new MeshRenderer[8];
                // Eight renderers, filled in pairs Q1 and Q2 from children S1 to S4 into slots 0
                // to 7.
                loadQuads(0, "S1");
                loadQuads(2, "S2");
                loadQuads(4, "S3");
                loadQuads(6, "S4");
            }
            
            public void update(float lev){
                // A level of 1 or more fades the background from its base colour toward white,
                // fully white at 2. Below 1 it fades toward the dark violet scolor; for example,
                // level 0.45 moves it 55% of the way.
                bool  flares = (lev >= 1);
                Color scolor = new Color(0.17f, 0, 0.34f);
                if(flares){
                    skyCam.cam.backgroundColor = Color.Lerp(
                        skyCam.bcolor, Color.white, (lev - 1)
                    );
                }
                if(!flares){
                    skyCam.cam.backgroundColor = Color.Lerp(
                        skyCam.bcolor, scolor, (1 - lev)
                    );
                }
                // Color.Lerp clamps t to 0..1, so during the flash, when 1 - lev is negative, the
                // quads stay plain white.
                for(int k=0; k<quads.Length; k++){
                    quads[k].material.color = Color.Lerp(
                       Color.white, scolor, (1 - lev)
                    );
                }
            }
           
            void loadQuads(int i, string name){
                quads[i]   = tm.Find(name+"/Q1").GetComponent<MeshRenderer>();
                quads[i+1] = tm.Find(name+"/Q2").GetComponent<MeshRenderer>();
            }
        }
    }
    
    [System.Serializable]
    public class Sphere {
        public Transform tm;
        public bool live;
        public MeshRenderer mr;
        public float speed;
        public Tween size  = new Tween();
        public Tween alpha = new Tween();
        public ShockImpact impact = new ShockImpact();
                
        public void init(Transform tm){
            this.tm = tm;
            mr = tm.GetComponent<MeshRenderer>();
            impact.init(tm, Shocker.Sphere);
            stopReset();
        }
        
        public void start(Vector3 org, float speed){
            live = true;
            this.speed = speed;
            // The tween runs from 0 toward 1000 at speed 3 and is scaled further by the speed
            // passed to start.
            size.set(0, 0, 1E3f, 1, 3);
            alpha.set(1, 0, 1, -1, 0.8f);
            impact.set(0.75f);
            // update(0) applies zero scale and full alpha before the object is moved and shown.
            update(0);
            tm.position = org;
            tm.gameObject.SetActive(true);
        }
        
        public void stopReset(){
            live = false;
            size.set(0);
            alpha.set(1);
            update(0);
            tm.gameObject.SetActive(false);
        }
        
        public void update(float dt){
            size.move(dt * speed);
            alpha.move(dt * 0.8f);
            // The shock test treats the current scale value as the radius of the surface.
            impact.update(size.value);
            mr.material.color = new Color(1, 1, 1, alpha.value);
            tm.localScale = new Vector3(size.value, size.value, size.value);
        }
    }
    
    [System.Serializable]
    public class Torus {
        public Transform tm;
        public bool  live;
        public int   rings;
        public int   segs;
        public float time;
        public float speed;
        public float energy;
        public float radius1;
        public float radius2;
        public Mesh  mesh;
        public Vector3[] verts;
        public int[] faces;
        public ShockImpact impact;
        public Fader fader = new Fader();
        
        public void init(Transform tm, int rings, int segments){
            this.tm = tm;
            fader.init(tm);
            impact.init(tm, Shocker.Torus);
            this.rings = rings;
            this.segs = segments;
            mesh = tm.GetComponent<MeshFilter>().mesh;
            verts = mesh.vertices;
            faces = mesh.triangles;
            // Topology is fixed, so triangles are built once here; resize only moves vertices
            // afterward.
            reface();
            stopReset();
        }
        
        public void start(Vector3 org, float speed){
            live = true;
            time = 0;
            this.speed = speed;
            // Energy 4 drains at 1 per second, so the ring lives 4 seconds before animate calls
            // stopReset.
            energy = 4;
            radius1 = 0.200f;
            radius2 = 0.050f;
            // Fader 0 shows the material's original colour and emission. stopReset sets 1, which
            // means alpha 0 and black emission.
            fader.reset(0);
            impact.set(1.0f);
            tm.position = org;
            tm.gameObject.SetActive(true);
            resize();
        }
        
        public void stopReset(){
            live = false;
            time = 0;
            energy = 0;
            fader.reset(1);
            tm.position = Vector3.zero;
            tm.gameObject.SetActive(false);
        }
        
        public void reface(){
            // Vertex (i, j) lives at index i*segs + j. Each grid cell gives two triangles,
            // (b0,b1,b3) and (b0,b3,b2). The modulo wraps the last ring to ring 0 and the last
            // segment to segment 0, closing the surface; with 16 rings and 8 segments, ring 15
            // joins indices 0 to 7.
            int fptr = 0;
            for(int i=0; i<rings; i++){
                int a0 = (i + 0) * segs;
                int a1 = (i + 1) % rings * segs;
                for(int j=0; j<segs; j++){
                    int j1 = (j + 1) % segs;
                    int b0 = a0 + j;
                    int b1 = a0 + j1;
                    int b2 = a1 + j;
                    int b3 = a1 + j1;
                    faces[fptr + 0] = b0;
                    faces[fptr + 1] = b1;
                    faces[fptr + 2] = b3;
                    faces[fptr + 3] = b0;
                    faces[fptr + 4] = b3;
                    faces[fptr + 5] = b2;
                    fptr += 6;
                }
            }
            mesh.triangles = faces;
        }
        
        public void update(float dt){
            animate(dt);
            resize();
            impact.update(radius1);
        }
        
        void animate(float dt){
            if(energy > 0){
                time += dt;
                energy = Mathf.MoveTowards(energy, 0, dt);
                // With the nuke's speed of 2, the ring radius grows 6.4 per second and the tube
                // 0.5 per second. After 4 s they reach about 25.8 and 2.05.
                radius1 += speed * dt * 3.2f;
                radius2 += speed * dt * 0.25f;
                // The fader advances 0.26 per second and is fully faded after about 3.85 s, just
                // before the energy runs out.
                fader.move(dt*0.26f);
                fader.update();
            }else{
                stopReset();
            }
        }
        
        void resize(){
            float r1 = radius1;
            float r2 = radius2;
            // u goes around the main ring and v around the tube. The tube cross-section is an
            // ellipse 1.666*r2 wide and 0.666*r2 tall, so the ring is flattened. At start (0.2,
            // 0.05), the outer edge is at about 0.283 and the half height about 0.033.
            float du = (2*Mathf.PI)/rings;
            float dv = (2*Mathf.PI)/segs;
            float u = 0;
            for(int i=0; i<rings; i++){
                float v = 0;
                int a0 = i * segs;
                for(int j=0; j<segs; j++){
                    float w0 = r1 + Mathf.Cos(v) * r2 * 1.666f;
                    float px = Mathf.Cos(u) * w0;
                    float py = Mathf.Sin(v) * r2 * 0.666f;
                    float pz = Mathf.Sin(u) * w0;
                    verts[a0 + j].Set(px, py, pz);
                    v += dv;
                }
                u += du;
            }
            mesh.vertices = verts;
            // Bounds and normals are recomputed after each vertex move, so culling and lighting
            // follow the growing ring.
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }

        [System.Serializable]
        public class Fader {
            public MeshRenderer mr;
            public float value;
            public int   cid, eid;
            public Color c1, c2, e1, e2;

            public void init(Transform tm){
                mr = tm.GetComponent<MeshRenderer>();
                cid = Shader.PropertyToID("_Color");
                eid = Shader.PropertyToID("_EmissionColor");
                c1 = mr.material.GetColor(cid);
                e1 = mr.material.GetColor(eid);
                // c2 keeps the base colour with zero alpha and e2 is black emission, so value 0
                // shows the material as authored and 1 hides it.
                c2 = new Color(c1.r, c1.g, c1.b, 0);
                e2 = new Color(0, 0, 0);
                reset(0);
            }
            
            public void reset(float val){
                value = val; 
                update();
            }
            
            public void move(float dts){
                value = Mathf.MoveTowards(value, 1, dts);
            }
            
            public void update(){
                mr.material.SetColor(cid, Color.Lerp(c1, c2, value)); 
                mr.material.SetColor(eid, Color.Lerp(e1, e2, value)); 
            }
        }
    }
    
    [System.Serializable]
    public class ShockImpact {
        public Transform  tm;   
        public float      d0;   
        public float      d1;   
        public float      dx;  
        public Shocker    stype;
        CamShaker         shaker;
        
        public void init(Transform tm, Shocker st){
            this.tm = tm;
            shaker = CameraControl.o.mainCam.shaker;
            stype = st;
            set(0.5f);
        }
        
        /// <summary>
        /// Both distances restart at infinity, so the first update after set counts as an entry if
        /// the camera is already within range.
        /// </summary>
        public void set(float hitDistance){
            d0 = Mathf.Infinity;
            d1 = Mathf.Infinity;
            dx = hitDistance;
        }
        
        public void update(float radius){
            bool hit = onCamEnter(radius);
            if(hit){
                Sounds.play(CarNuker.o.powCamHits, 1, 5);
                if(stype == Shocker.Sphere){
                    shaker.add(0, 1, 9, 9, 7, 45, 30);
                    shaker.add(0, 1, 36, 4, 7, 0, 30);
                    shaker.add(1, 1, 6, 27, 12, 25, 30);
                    shaker.add(2, -1, 8, 25, 12, 25, 30);
                }
                if(stype == Shocker.Torus){
                    shaker.add(0, -1, 10, 6, 10, 0, 30);
                    shaker.add(1, -1, 6, 14, 12, 0, 30);
                    shaker.add(2, 1, 8, 12, 12, 0, 30);
                }
            }
        }
        
        bool onCamEnter(float radius){
            CamMain cam = CameraControl.o.mainCam;
            // d1 is the gap between the effect's surface and the camera. A hit fires once, on the
            // first update where the gap drops below dx after being at or above it. For example, a
            // sphere with dx 0.75 and the camera 10 units from its centre hits when the radius
            // passes 9.25.
            d1 = Vector3.Distance(tm.position, cam.tm.position) - radius;
            bool hit = ((d0 >= dx) && (d1 < dx));
            d0 = d1;
            return hit;
        }
    }

    [System.Serializable]
    public class Fumes {
        public Transform tm;
        public FumeControl[] fumes;
        public bool live;
        public float scale;
        public int index;
        public int remain;
        public Vector3 source;
        
        public static Fumes o;
        
        public void init(Transform tm, int count){
            o = this;
            this.tm = tm;
            index = -1;
            createObjects(count);
            stopReset();
        }
        
        public void start(Vector3 org, float radius){
            live = true;
            scale = Mathf.Pow(radius, 0.8f);
            source = org;
            // remain caps the total fumes spawned per start at the pool size.
            remain = fumes.Length;
            tm.gameObject.SetActive(true);
            // A third of the pool, 33 of 100, appears at once; the rest trickle in through update.
            int spawn = (int)(0.333f * fumes.Length);
            while(spawn-- > 0){ spawnOne(); }
        }
        
        public void stopReset(){
            live = false;
            tm.gameObject.SetActive(false);
            for(int i=0; i<fumes.Length; i++){
                fumes[i].free();
            }
        }
        
        public void update(float dt){
            // Fumes run at 75% of frame time.
            float dts = (0.75f * dt);
            for(int i=0; i<fumes.Length; i++){
                if(fumes[i].state == FumeControl.State.Used){
                    fumes[i].update(dts);
                }
            }
            spawnSome(dts);
        }

        void spawnSome(float dt){
            // Spawns between 1 and 8 per update. At 60 fps, dts 0.0125 * 120 gives 1.5, which the
            // cast truncates to 1.
            int spawn  = (int)Mathf.Clamp(dt * 120.0f, 1.0f, 8.0f);
            while(spawn-- > 0){ spawnOne(); }
        }

        void spawnOne(){
            if(remain > 0){
                int i = findOne();
                if(i >= 0){
                    fumes[i].start(source, scale, 0.280f, 0.480f, 0.30f);
                    remain--;
                }
            }
        }

        int findOne(){
            // Round-robin search starting after the last index handed out, checking each slot
            // once. It returns -1 when every slot is in use, and spawnOne then leaves remain
            // unchanged.
            for(int i=fumes.Length, n=0; n<i; n++){
                index = (index + 1) % i;
                if(fumes[index].state != FumeControl.State.Used){
                    return index;
                }
            }
            return -1;
        }

        void createObjects(int count){
            fumes = new FumeControl[count];
            for(int i=0; i<count; i++){
                // Clones the parent of the first Fabs template so the wrapper comes along. The
                // FumeControl sits on the clone's first child, and names run f000 to f099 for a
                // pool of 100.
                Transform tfm = GameObject.Instantiate(
                    CarNuker.Fabs.o.fumes[0].transform.parent 
                );
                tfm.name = "f" + i.ToString("000");
                tfm.parent = this.tm;
                tfm.gameObject.SetActive(false);
                fumes[i] = tfm.GetChild(0).GetComponent<FumeControl>();
                fumes[i].init(i);
            }
        }
    }

    [System.Serializable]
    public class Fabs {
        public Transform tm;
        public FumeControl[] fumes;

        public static Fabs o;
        
        public void init(Transform tm){
            o = this;
            this.tm = tm;
            loadObjects();
        }
        
        void loadObjects(){
            fumes = new FumeControl[tm.childCount];
            for(int i=0; i<tm.childCount; i++){
                // Each template child holds its FumeControl on its own first child.
                fumes[i] = 
                    tm.GetChild(i).GetChild(0).GetComponent<FumeControl>();
                fumes[i].init(i);
            }
        }
    }

    [System.Serializable]
    public class Tween {
        public float value;
        public float min;
        public float max;
        public float speed;
        public int dir;
        public bool reached;
        
        public void set(float val){ 
            reset(val, val, val, 0, 0, true); 
        }

        public void set(float val, float min, float max, int dir, float speed){ 
            reset(val, min, max, dir, speed, false);
        }
        
        public void move(float dt){
            if(dir > 0){
                value = Mathf.MoveTowards(value, max, speed * dt);
                reached = (value == max);
            }
            if(dir < 0){ 
                value = Mathf.MoveTowards(value, min, speed * dt);
                reached = (value == min);
            }
        }

        void reset(float val, float min, float max, 
            int dir, float speed, bool reach
        ){
            this.value = val;
            this.min = min;
            this.max = max;
            this.dir = dir;
            this.speed = speed;
            this.reached = reach;
        }
    }
}

}
