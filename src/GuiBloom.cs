/*
 * Shows a radial bloom menu in GUI space. A center node flies from a scene object to the screen
 * center, child nodes then spread out from it, and later all of them fade back into the center and
 * hide. GuiBloom builds one center BloomNode plus arrays of BloomNode and BloomLine from child
 * transforms in init, and startup fills them with names from the aimed home or person. Each frame
 * updateFrame runs the current flow step, whose flow* methods move the state on with
 * flow.setState. Once action is above zero it also animates the center and the active nodes and
 * lines. BloomNode moves by velocity plus a pull toward its target, BloomNodeText keeps labels
 * outside the node, and BloomLine stretches a sprite between two nodes.
 */
using UnityEngine;
using System;

namespace TCar {

[Serializable]
public class GuiBloom
{
    public BloomType type;
    public BloomNode center;
    public BloomNode[] nodes;
    public BloomLine[] lines;
    /// <summary>
    /// How many entries of nodes and of lines are animated and toggled. It is set to nodes.Length
    /// in init and cut down for Resids blooms, and it indexes lines too, so lines needs at least
    /// this many entries.
    /// </summary>
    public int nodeCount;

    public StateMaker<BloomFlow> flow = new StateMaker<BloomFlow>();

    /// <summary>
    /// Set by shutdown and checked with use() only in flowBloomed. It is cleared in startup so that
    /// a request left over from an earlier bloom cannot start a fade right away.
    /// </summary>
    public bSemaphore fadeOut = new bSemaphore();
    /// <summary>
    /// Activation level: 0 hides everything, 1 shows the root and center, 2 also shows nodes and
    /// lines. Animation runs only above 0.
    /// </summary>
    public int action;

    private GuiDialogs gd;
    private GameObject startGo;
    private Transform root;

    // MODEL-STATE-VARS
    private HomeControl hcon;
	private PersonControl pcon;

    // CUSTOMIZING:
    public void startup (GameObject go, ObjectType ot)
    {
        // init must have run first. startGo is where flowStart launches the center, and
        // customizeNodes uses the type that init stored.
        startGo = go;
        action = 0;
        customizeNodes(ot,type);
        fadeOut.clear();
        flow.setState(BloomFlow.Start, this);
    }
 
    private void customizeNodes (ObjectType ot, BloomType bt)
    {
        // Fetched again on every startup, so selectPerson indexes the persons of the home aimed at
        // the last startup.
        hcon = HomeMaster.getAimHome();
        pcon = PersonMaster.getAimPerson();

        if (ot == ObjectType.Home) {
            // PERSON-NODES:
            if (bt == BloomType.Person) {
                // Needs the center to have a Text child with at least two lines.
                center.text.lines[0].setText(pcon.names[0]);
                center.text.lines[1].setText(pcon.names[1]);
                center.view.iconRen.sprite = pcon.faceSprite;
            }
            if (bt == BloomType.Resids) {
                int a = 1;
                int n = hcon.persons.Length;
                // Spread of the fan in degrees, widening per person as n shrinks. For n=3:
                // 2*(36+4*5)=112, so addAngle is 56. d starts rotated +56 from up, and the nodes
                // land at +56, 0 and -56 degrees. For n=1 both values are 0.
                float globalDisc = ((n-1)*(36f + 4f*(8-n)));
                float addAngle = n>1 ? globalDisc / (n-1) : 0;
                Vector3 c0 = screenCenter();
                Vector3 d = Quaternion.Euler(0,0,globalDisc*0.5f) * Vector3.up;
                // Node 0 is never moved by the loop below and keeps its own posHome, while persons
                // fill nodes 1 upward. Persons beyond nodes.Length-1 get no node.
                nodeCount = Mathf.Min(nodes.Length, n+1);
                for (int k=0; k<nodes.Length; k++) {
                    nodes[k].go.SetActive(k<nodeCount);
                }
                for (int i=0; i<nodeCount-1; i++) {
                    // a and i+1 are the same index here. Each node sits 2.4 world units from the
                    // screen center.
                    nodes[a++].move.posHome = c0 + d*2.4f;
                    d = Quaternion.Euler(0,0,-addAngle) * d;
                    nodes[i+1].text.lines[0].setText(hcon.persons[i].names[0]);
                    nodes[i+1].text.lines[1].setText(hcon.persons[i].names[1]);
                }
            }
        }
        if (ot == ObjectType.Car) {
        }
    }
    public void selectPerson (int pid)
    {
        // pid is an index into hcon.persons, not a node index.
        PersonMaster.setAimPerson(hcon.persons[pid]);
    }

    // SHUTDOWN:
    public void shutdown() {
        // Only requests the fade. It starts once the state reaches Bloomed, so a shutdown during
        // centering or blooming waits until the bloom is complete.
        fadeOut.set();
    }

    // UPDATING:
    public void updateFrame()
    {
        // STATE-MACHINE:
        flow.method();
        // ANIMATION:
        if (action > 0)
        {
            center.animate();
            for (int i=0; i<nodeCount; i++) {
                nodes[i].animate();
                lines[i].animate();
            }
        }
    }
    // OUTPUT:
    public GameObject getNodeGo (int i) {
        return nodes[i].go;
    }
    
	// FLOW-STATES-ACTIONS:
	public void flowDisabled()
	{
	}

	public void flowStart()
	{
        // A random tilt of -14 to +4 degrees is added to the launch direction, so the center
        // reaches the screen center along a slight curve.
        float ia = UnityEngine.Random.Range (-14f,+4f);
        center.setTween(startGo.transform.position, screenCenter(), ia, 4f, 2f, 0, 1);
		// Shows the root and center only; the nodes stay hidden until Centered.
		activate(1);
		flow.setState(BloomFlow.Centering, this);
	}

	public void flowCentering()
	{
		// isClose is set within 0.5 units, so the nodes launch before the center has fully
		// settled.
		if (center.move.isClose) {
			flow.setState(BloomFlow.Centered, this);
		}
	}

	public void flowCentered()
	{
        for (int i=0; i<nodeCount; i++) {
            // Launches every node from the center's current spot toward its home, with the start
            // velocity turned 35 degrees so the nodes swirl outward while fading in from 0 to 1.
            nodes[i].setTween(center.move.pos, nodes[i].move.posHome, 35, 2.5f, 1f, 0, 1);
        }
		activate(2);
		flow.setState(BloomFlow.Blooming, this);
	}

	public void flowBlooming()
	{
        if (nodesAreClose()) {
			flow.setState(BloomFlow.Bloomed, this);
		}
	}

	public void flowBloomed()
	{
        if (fadeOut.use()) {
            // pos1 equals pos2, so the velocity is zero and the center is reached at once; only
            // its alpha falls from 1 to 0. The nodes fly back to the center and fade out.
            center.setTween(center.move.pos, center.move.pos, 0, 0f, 1f, 1, 0);
            for (int i=0; i<nodeCount; i++) {
                nodes[i].setTween(nodes[i].move.pos, center.move.pos, 0, 1f, 1f, 1, 0);
            }
    		flow.setState(BloomFlow.Fading, this);
        }
	}

	public void flowFading()
	{
        // The fade ends when the nodes are near the center, not when alpha reaches 0, and then
        // everything is hidden.
        if (nodesAreClose()) {
    		activate(0);
            flow.setState(BloomFlow.Disabled, this);
        }
	}
    
    /// <summary>
    /// AND over the isClose flags of the active nodes. It is true when nodeCount is 0.
    /// </summary>
    private bool nodesAreClose ()
    {
        bool ok = true;
        for (int i=0; i<nodeCount; i++) {
            ok &= nodes[i].move.isClose;
        }
        return ok;
    }

    /// <summary>
    /// Takes the pixel center of the screen, converts it to viewport space through the main camera,
    /// then to a world point 1 unit in front of the GUI camera.
    /// </summary>
    private Vector3 screenCenter()
	{
		Vector3 sv = new Vector3 (UnityEngine.Screen.width*0.5f, UnityEngine.Screen.height*0.5f, 0);
		Vector3 gv = gd.mainCamera.ScreenToViewportPoint(sv);
			gv.z = 1f;
        return gd.guiCamera.ViewportToWorldPoint(gv);
	}

	/// <summary>
	/// Also sets each node's and line's alive flag, which gates BloomNode.animate.
	/// </summary>
	public void activate (int a)
	{
        action = a;
        bool rootA = action >= 1;
        bool nodeA = action >= 2;
		root.gameObject.SetActive(rootA);
		center.activate(rootA);
        for (int i=0; i<nodeCount; i++) {
            nodes[i].activate(nodeA);
            lines[i].activate(nodeA);
        }
	}

	// INITIALIZE:
	public void init (GuiDialogs gd, GameObject gameDialogs, string rootName, BloomType tt)
	{
        this.gd = gd;
		// Expects children named Center, Nodes and Lines under the named root.
		root = gameDialogs.transform.Find (rootName);
			if (root == null) 
				Debug.LogError ("GuiBlooms.init() Bloom " + rootName + " not found!");
        type = tt;
		Transform cx = root.transform.Find ("Center");
		Transform nx = root.transform.Find ("Nodes");
        Transform lx = root.transform.Find ("Lines");
		GameObject go = cx.gameObject;
		// Child order under Nodes and Lines fixes the indices. Line k is connected from the center
		// to node k, so Lines must not have more children than Nodes.
		GameObject[] gon = new GameObject[nx.childCount]; int i = 0;
			foreach (Transform n in nx)
				gon [i++] = n.gameObject;
        GameObject[] gol = new GameObject[lx.childCount]; int j = 0;
			foreach (Transform l in lx)
				gol [j++] = l.gameObject;
        // NODES:
        center = new BloomNode(0, go, true);
        // The central node's label always points down (see BloomNodeText.animate), so aligning it
        // to itself is enough.
        center.align(center,center);
        nodes = new BloomNode[gon.Length]; 
        lines = new BloomLine[gol.Length]; 
        for (int k=0; k<nodes.Length; k++) {
            nodes[k] = new BloomNode(k, gon[k], false);
            nodes[k].align(nodes[k], center);
        }
        for (int k=0; k<lines.Length; k++) {
            lines[k] = new BloomLine(k, gol[k]);
            lines[k].connect(center, nodes[k]);
        }
        // All nodes count as active until customizeNodes narrows them.
        nodeCount = nodes.Length;
        // Each bloom starts Disabled and fully hidden.
        flow.setState(BloomFlow.Disabled, this);
		activate (0);
	}
}

[Serializable]
public class BloomNode
{
    public int id;
    public bool alive;
    public bool central;
    public GameObject go;

    // --- components: ---

    public BloomNodeView view = new BloomNodeView();
    public BloomNodeMove move = new BloomNodeMove();
    public BloomNodeTween tween = new BloomNodeTween();
    public BloomNodeText text;
    

    /// <summary>
    /// posHome starts at the scene position. The Text child is optional, and text stays null
    /// without it.
    /// </summary>
    public BloomNode (int idx, GameObject gob, bool isCenter) {
        id = idx;
        alive = false;
        central = isCenter;
        go = gob;
        view.init(gob);
        move.posHome = gob.transform.position;

        GameObject textGo = ObjectLoader.loadGameObject(gob.transform, "Text");
        if (textGo != null) {
            text = new BloomNodeText(textGo);
        }
    }

    public void align (BloomNode node1, BloomNode node2)
    {
        if (text != null) {
            text.align(node1,node2);
        }
    }

    /// <summary>
    /// Snaps to pos1 and alpha1. The start velocity points from pos1 toward pos2, turned rot
    /// degrees about z, with length speedS*speedSc. For pos1 (0,0), pos2 (1,0), rot 90, speeds 4
    /// and 2, vel is (0,8): the node first heads up and the pull bends it toward the target.
    /// Resetting isClose and reached restarts the move.
    /// </summary>
    public void setTween(Vector3 pos1, Vector3 pos2,
                         float rot, float speedS, float speedSc, float alfa1, float alfa2)
    {
        move.pos = pos1;
        move.alpha = alfa1;
        tween.pos1 = pos1;
        tween.alpha1 = alfa1;
        tween.pos2 = pos2;
        tween.alpha2 = alfa2;
        Vector3 dire = (pos2-pos1).normalized;
        Vector3 norm = Quaternion.Euler(0,0,rot) * dire;
        move.vel = norm * speedS * speedSc ;
        move.speedSc = speedSc;
        move.isClose = false;
        move.reached = false;
        updatePosition();
        updateAlphas();
    }

    public void animate ()
    {
        if (alive)
        {
            // speedSc scales time itself, so it speeds up the path and the alpha fade alike.
            float dt = Timing.dtime * move.speedSc;
            // MOVE:
            if (!move.reached)
            {
                // Pull of 12 units per second squared toward the target. Damping multiplies
                // velocity by 1-dt, never below 0.5; at dt 0.02 that is 0.98.
                Vector3 dire = (tween.pos2 - move.pos).normalized;
                Vector3 topl = dire * 12f * dt;
                float decel = 1f-Mathf.Clamp(1f*dt,0f,0.5f);
                // Once close, position and velocity are also stepped linearly toward the target
                // and zero, which stops the node from orbiting it.
                if (move.isClose) {
                    move.pos = Vector3.MoveTowards (move.pos, tween.pos2, 2f*dt);
                    move.vel = Vector3.MoveTowards (move.vel, Vector2.zero, 2f*dt);
                }
                move.pos = move.pos + move.vel * dt;
                move.vel = (move.vel + topl) * decel;
                updatePosition();
            }
            // Alpha keeps moving after the target is reached, at 1.2 per scaled second, so a full
            // fade takes about 0.83 s at speedSc 1.
            move.alpha = Mathf.MoveTowards(move.alpha, tween.alpha2, 1.2f * dt);
            updateAlphas();
            if (text != null) {
                text.animate();
            }
        }
    }

    public void activate (bool a)
    {
        alive = a;
        go.SetActive(a);
    }

    public void updatePosition ()
    {
        // isClose latches below 0.5 and is cleared only by setTween. Below 0.05 the node snaps
        // onto the target and reached stops further motion in animate.
        float dis = Vector3.Distance(move.pos, tween.pos2);
        if (dis < 0.5f) {
            move.isClose = true;
        }
        if (dis < 0.05f) {
            move.reached = true;
            move.pos = tween.pos2;
        }
        go.transform.position = move.pos;
    }

    public void updateAlphas()
    {
        Color co;
        // icon:
        co = view.iconRen.color;
        // Each renderer keeps its RGB and takes only the alpha: the icon gets the full value, the
        // ring 80%, the fill 50%.
        view.iconRen.color = new Color(co.r,co.g,co.b, move.alpha);
        // ring:
        co = view.ringRen.color;
        view.ringRen.color = new Color(co.r,co.g,co.b, move.alpha * 0.8f);
        // fill:
        co = view.fillRen.color;
        view.fillRen.color = new Color(co.r,co.g,co.b, move.alpha * 0.5f);
        // text:
        if (text != null) {
            text.setAlphas(move.alpha);
        }
    }

} /* end class */



public class BloomNodeText
{
    public GameObject go;
    public BloomNodeTextLine[] lines;
    private BloomNode node;
    private BloomNode naim;


    /// <summary>
    /// Each child of the Text object becomes one line. getTextVector only handles one or two lines.
    /// </summary>
    public BloomNodeText (GameObject textGo)
    {
        go = textGo;
        GameObject[] tgos = ObjectLoader.loadGameObjects(go.transform);
        if (tgos.Length < 1) {
            Debug.LogError("TreeNodeText(): Found gameObject '"+go+"', but without textline-gameObjects!");
        }
        lines = new BloomNodeTextLine[tgos.Length];
        for (int i=0; i<lines.Length; i++)
            lines[i] = new BloomNodeTextLine(tgos[i]);
    }
    public void setPos (float px, float py)
    {
        go.transform.position = new Vector3(px, py, go.transform.position.z);
    }
    public void setPosLoc (float px, float py)
    {
        go.transform.localPosition = new Vector3(px, py, go.transform.localPosition.z);
    }
    public void setAlphas (float a)
    {
        foreach (BloomNodeTextLine line in lines) {
            line.setAlpha(a);
        }
    }
    public void setText1 (string text) 
    {
        lines[0].setText(text);
    }
    public void align (BloomNode node, BloomNode naim) {
        this.node = node;
        this.naim = naim;
    }
    /// <summary>
    /// align must have been called first. Outer labels sit on the side facing away from the aim
    /// node; central labels sit below the node.
    /// </summary>
    public void animate ()
    {
        Vector3 p1 = node.go.transform.position;
        Vector3 p2 = naim.go.transform.position;
        Vector3 dir = node.central ? -Vector3.up*0.65f : (p1 - p2).normalized;
        Vector3 nof = getTextVector(dir);
        setPos(p1.x + nof.x,  p1.y + nof.y);
    }
    private Vector3 getTextVector (Vector3 dir) 
    {
        Vector3 o = Vector3.zero;
        Vector3 bounds = Vector3.zero;
        if (lines.Length == 1) {
            bounds = lines[0].tm.GetComponent<Renderer>().bounds.size;
            o.x = (bounds.x + 1.7f) * dir.x * 0.5f;
            o.y = (bounds.y + 1.7f) * dir.y * 0.5f + Mathf.Abs(dir.y)*0.1f;
        }
        if (lines.Length == 2) {
            bounds.x = Mathf.Max( lines[0].tm.GetComponent<Renderer>().bounds.size.x,
                                  lines[1].tm.GetComponent<Renderer>().bounds.size.x );
            bounds.y =            lines[0].tm.GetComponent<Renderer>().bounds.size.y +
                                  lines[1].tm.GetComponent<Renderer>().bounds.size.y ;
            o.x = (bounds.x + 2.0f) * dir.x * 0.5f;
            o.y = (bounds.y + 1.6f) * dir.y * 0.5f;
        }
        return o;
    }
} /* end class */

public class BloomNodeTextLine
{
    public TextMesh tm;
    public TextMesh tm1;
    public TextMesh tm2;
    public Color co;
    public Color co1;
    public Color co2;

    /// <summary>
    /// Besides the main mesh, two children named sh1 and sh2 take the same text. The starting
    /// colors are kept so that alpha is always scaled from them and fades do not compound.
    /// </summary>
    public BloomNodeTextLine (GameObject tgo)
    {
        tm = tgo.GetComponent<TextMesh>();
        tm1 = ObjectLoader.loadGameObject(tgo.transform, "sh1").GetComponent<TextMesh>();
        tm2 = ObjectLoader.loadGameObject(tgo.transform, "sh2").GetComponent<TextMesh>();
        co = tm.color;
        co1 = tm1.color;
        co2 = tm2.color;
    }
    public void setAlpha (float a)
    {
        Color co;
        co = tm.color;
        // A starting alpha of 0.6 with a=0.5 gives 0.3.
        tm.color = new Color(co.r,co.g,co.b,this.co.a*a);
        co = tm1.color;
        tm1.color = new Color(co.r,co.g,co.b,this.co1.a*a);
        co = tm2.color;
        tm2.color = new Color(co.r,co.g,co.b,this.co2.a*a);
    }
    public void setText(string text) {
        tm.text = text;
        tm1.text = text;
        tm2.text = text;
    }
}


[Serializable]
public class BloomLine
{
    public int id;
    public bool alive;
    public GameObject go;
    public SpriteRenderer goRen;
    public BloomNode node1;
    public BloomNode node2;

    public BloomLine (int idx, GameObject gob)
    {
        id = idx;
        alive = false;
        go = gob;
        goRen = gob.GetComponent<SpriteRenderer>();
    }

    public void connect(BloomNode n1, BloomNode n2)
    {
        node1 = n1;
        node2 = n2;
    }

    public void activate (bool a)
    {
        alive = a;
        go.SetActive(a);
    }
    
    /// <summary>
    /// Puts the sprite at the midpoint and rotates it to the angle of b-a. Vector3.Angle is
    /// unsigned, so the sign of the up component picks the direction. The length loses 1.4 so the
    /// line stops short of the nodes. For a (0,0) and b (0,3): angle 90, l 1.6, x scale 24.
    /// </summary>
    public void animate()
    {
        Vector3 a = node1.go.transform.position;
        Vector3 b = node2.go.transform.position;

        Vector3 d = b - a;
        Vector3 c = Vector3.Lerp (a, b, 0.5f);
        float k = Mathf.Sign(Vector3.Dot(Vector3.up, d));
        float p = Vector3.Angle(Vector3.right, (b-a)) * k;
        float l = Mathf.Clamp( Vector3.Distance(a,b) - 1.4f, 0, 1000);
        go.transform.position = c;
        go.transform.eulerAngles = new Vector3(0, 0, p);
        go.transform.localScale = new Vector3(l*15, 1.5f, 1);
    }

} /* end class */



[Serializable]
public class BloomNodeTween
{
    public Vector3 pos1;
    public Vector3 pos2;
    public float alpha1;
    public float alpha2;
}

/// <summary>
/// Motion state shared by setTween, animate and updatePosition; posHome is the rest spot used as
/// the bloom target.
/// </summary>
[Serializable]
public class BloomNodeMove
{
    public Vector3 vel;
    public Vector3 pos;
    public Vector3 posHome;
    public float speedSc;
    public float alpha;
    public bool isClose;
    public bool reached;
}

[Serializable]
public class BloomNodeView
{
    public GameObject icon;
    public GameObject ring;
    public GameObject fill;
    public SpriteRenderer iconRen;
    public SpriteRenderer ringRen;
    public SpriteRenderer fillRen;

    public void init (GameObject gob)
    {
        // Each node needs children Icon, Ring and Fill, each with a SpriteRenderer.
        icon = gob.transform.Find("Icon").gameObject;
        ring = gob.transform.Find("Ring").gameObject;
        fill = gob.transform.Find("Fill").gameObject;
        iconRen = icon.GetComponent<SpriteRenderer>();
        ringRen = ring.GetComponent<SpriteRenderer>();
        fillRen = fill.GetComponent<SpriteRenderer>();
    }
}


} /* end namespace */
