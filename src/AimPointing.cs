/*
 * Shows where the locked target is: a cross over it while it is on screen, or an arrow on a border
 * path pointing toward it when it is not, each with a distance readout. AimTarget holds the lock
 * that lockOn and lockClear set, and hide parks and restores it. updateFrame projects the target
 * on each call, picks cross or arrow through activate, then writes positions with applyValues and
 * visibility with applyActivity. AimPath bends a direction onto a square-to-circle border, and
 * AimScreen turns viewport offsets into local units. inload and reset must run before updateFrame.
 */
using UnityEngine;

using Random=UnityEngine.Random;

namespace TCar
{
  [System.Serializable]
  public class AimPointing
  {
    public Camera       mainCam;

    public Transform    pointersT;

    public AimPath        path = new AimPath();

    public AimTarget      target = new AimTarget();

    [HideInInspector]
    public AimPointer     cross = new AimPointer();

    [HideInInspector]
    public AimPointer     arrow = new AimPointer();

    [HideInInspector]
    public AimScreen      screen = new AimScreen();
    //-----------------------------------


    public void
    inload(GameObject guiGo,GuiControl gc,string pathPointing)
    {
      mainCam = gc.mainCamera;

      pointersT = guiGo.transform.Find(pathPointing);
      pointersT.gameObject.SetActive(true);

      // Both pointers sit under the same parent and are found by name, and inload fills different
      // icon renderers for each name.
      cross.inload(pointersT,"Cross");
      arrow.inload(pointersT,"Arrow");
    }//inload


    public void
    reset()
    {
      path.reset();
      target.reset();
      // Both insets are 0.8, so the arrow sits 0.8 units inside each edge.
      screen.reset(0.8f,0.8f);
    }//reset


    public void
    updateFrame()
    {
      if(target.has == true)
      {
        // The distance is measured from the player's car, minus the target radius and floored at
        // zero, while the visibility projection uses the camera.
        Vector3 cPos = CarMaster.getMyCar().cc.gob.transform.position;
        Vector3 tPos = target.gob.transform.position+target.offset;
        Vector3 tPosV = mainCam.WorldToViewportPoint(tPos);
        Vector3 tNPos = cPos-tPos; // delta from target to own car
        float   tNPosW = tPosV.z;
        float   tNPosX = (tPosV.x-0.5f)*Mathf.Sign(tNPosW);
        float   tNPosY = (tPosV.y-0.5f)*Mathf.Sign(tNPosW);
        float   vRange = Mathf.Clamp(tNPos.magnitude-target.radius,0f
        ,float.PositiveInfinity);
        // The target is seen when it is in front of the camera and within 0.5 of the middle on
        // both axes, without the 0.48 margin the choosing gismos use.
        target.see = Mathf.Abs(tNPosX)<=0.5f &
        Mathf.Abs(tNPosY)<=0.5f &
        tNPosW>0f;

        if(target.see == true)
        {
          cross.setPos(tNPosX*screen.sx,tNPosY*screen.sy);
          cross.setRange(vRange);
          activate(1,0);
        }else{
          Vector3 s = new Vector3(tNPosX,tNPosY,0f).normalized;
          // a is the screen angle in radians; a target straight above gives π/2, which
          // applyRotation turns into 90 degrees.
          float   a = Mathf.Atan2(s.y,s.x);
          Vector3 v = path.getVector(s);
          arrow.setPos(v.x*screen.rx1,v.y*screen.ry1);
          arrow.setRot(a);
          arrow.setRange(vRange);
          activate(0,1);
        }
        applyValues();
      }else{
        // Without a target both pointers hide, but their positions keep their last values.
        activate(0,0);
      }
      applyActivity();
    }//updateFrame


    public void
    activate(int crossA,int arrowA)
    {
      cross.activ = crossA>0;
      arrow.activ = arrowA>0;
    }//activate


    public void
    hide(bool yes)
    {
      // hide(true) parks the lock in had and hide(false) restores it. Two hide(true) calls in a
      // row store false in had, so the calls must alternate.
      if(yes==true){ target.had = target.has;
        target.has = false;
      }else{ target.has = target.had; }
    }//hide


    public void
    applyValues()
    {
      cross.applyPosition();
      arrow.applyPosition();
      arrow.applyRotation();

      // Text rotation is set to zero in world space, which keeps the range readout upright while
      // the arrow parent turns.
      arrow.text.doRotation(0f);
    }//applyValues


    public void
    applyActivity()
    {
      cross.show(cross.activ);
      arrow.show(arrow.activ);
    }//applyActivity
  }//AimPointing





  [System.Serializable]
  public class AimTarget
  {
    public bool         has;
    public bool         had; // had until the last hide
    public bool         see;

    public GameObject   gob;
    public ObjectType   type;
    public Vector3      offset;
    public float        radius;
    //-----------------------------------


    public void
    reset()
    {
      lockClear();
    }//reset


    public void
    lockClear()
    {
      set(false,false,null,ObjectType.None,Vector3.zero,0f);
    }//lockClear


    public void
    lockOn(ObjectInfo oi)
    {
      // Non-selectable objects leave the current lock unchanged. Otherwise the aim point rises to
      // the object's center height, and see stays false until the next updateFrame.
      if(oi.selectable)
      {
        Vector3 offset = new Vector3(0f,oi.heights.x,0f);
        set(true,false,oi.gob,oi.otype,offset,oi.radius);
      }
    }//lockOn


    void
    set(bool has,bool see,GameObject go,ObjectType ot,Vector3 offset,float radius)
    {
      this.has = has;
      this.see = see;
      gob = go;
      type = ot;
      this.offset = offset;
      this.radius = radius;
    }//set
  }//AimTarget



  [System.Serializable]
  public class AimPointer
  {
    public bool               activ;
    public GameObject         gob;
    public AimPointerIcon     icon = new AimPointerIcon();
    public AimPointerText     text = new AimPointerText();
    public float              rota;
    public Vector3            spos;
    //-----------------------------------

    public void
    inload(Transform pt,string goName)
    {
      gob = pt.Find(goName).gameObject;
      gob.SetActive(true);

      icon.gob = pt.Find(goName+"/Icon").gameObject;
      // Cross uses four corner sprites and Arrow one center sprite; the renderer fields a pointer
      // does not use stay null, and AimPointerIcon.show skips them.
      if(goName=="Cross")
      {
        icon.srenUL = pt.Find(goName+"/Icon/iconUL").gameObject.GetComponent<SpriteRenderer>();
        icon.srenUR = pt.Find(goName+"/Icon/iconUR").gameObject.GetComponent<SpriteRenderer>();
        icon.srenLL = pt.Find(goName+"/Icon/iconLL").gameObject.GetComponent<SpriteRenderer>();
        icon.srenLR = pt.Find(goName+"/Icon/iconLR").gameObject.GetComponent<SpriteRenderer>();
      }
      if(goName=="Arrow")
      {
        icon.sren = pt.Find(goName+"/Icon/iconC").gameObject.GetComponent<SpriteRenderer>();
      }
      text.gob = pt.Find(goName+"/Text").gameObject;
      text.mren = pt.Find(goName+"/Text/range").gameObject.GetComponent<MeshRenderer>();
      text.tmesh = pt.Find(goName+"/Text/range").gameObject.GetComponent<TextMesh>();
    }//inload


    public void
    reset()
    {
      rota = 0f;
      spos = Vector3.zero;
      activ = false;
    }//reset


    public void
    setActive(int a)
    {
      activ = a>0;
    }//setActive


    public void
    setRange(float v)
    {
      text.setRange(v);
    }//setRange


    public void
    setRot(float a)
    {
      rota = a;
    }//setRot


    public void
    setPos(float x,float y)
    {
      spos = new Vector3(x,y,0f);
    }//setPos


    public void
    show(bool s)
    {
      icon.show(s);
      text.show(s);
    }//show


    public void
    applyPosition()
    {
      gob.transform.localPosition = spos;
    }//applyPosition


    public void
    applyRotation()
    {
      // rota is stored in radians and converted to degrees.
      gob.transform.localEulerAngles = new Vector3(0f,0f,rota*180f/Mathf.PI);
    }//applyRotation
  }//AimPointer




  public class AimPointerIcon
  {
    public GameObject         gob;
    public SpriteRenderer     sren;
    public SpriteRenderer     srenUL;
    public SpriteRenderer     srenUR;
    public SpriteRenderer     srenLL;
    public SpriteRenderer     srenLR;
    //-----------------------------------

    public void
    show(bool s)
    {
      if(sren!=null)
      {
        sren.enabled = s;
      }
      if(srenUL!=null)
      {
        srenUL.enabled = s;
      }
      if(srenUR!=null)
      {
        srenUR.enabled = s;
      }
      if(srenLL!=null)
      {
        srenLL.enabled = s;
      }
      if(srenLR!=null)
      {
        srenLR.enabled = s;
      }
    }//show
  }//AimPointerIcon






  public class AimPointerText
  {
    public GameObject         gob;
    public TextMesh           tmesh;
    public MeshRenderer       mren;
    //-----------------------------------

    public void
    show(bool s)
    {
      if(mren!=null)
      {
        mren.enabled = s;
      }
    }//show


    public void
    setRange(float v)
    {
      string s = string.Empty;
      // Below 1 or NaN the readout is blank; from 1 to under 100 it shows one decimal, from 100 to
      // under 1000 a whole number, and from 1000 on two dashes. For example, 42.37 shows 42.4 and
      // 250.6 shows 251.
      if(v>=1f&v<100f) s = v.ToString("0.0");
      if(v>=100f&v<1000f) s = v.ToString("0");
      if(v>=1000f) s = "--";
      tmesh.text = s;
    }//setRange


    public void
    doRotation(float rota)
    {
      gob.transform.eulerAngles = new Vector3(0f,0f,rota*180f/Mathf.PI);
    }//doRotation
  }//AimPointerText





  [System.Serializable]
  public class AimPath
  {
    public float      roundness; // circular path: from 0 to 1
    //-----------------------------------


    public void
    reset()
    {
      // Only clamps roundness into 0..1.
      roundness = Mathf.Clamp01(roundness);
    }//reset


    public Vector3
    getVector(Vector3 v)
    {
      // Blends two border points for the direction v. (a,d) lies on the square of half-width 1,
      // found by scaling v until its larger component is ±1, and (c,f) lies on the unit circle.
      // Roundness 0 gives the square and 1 gives the circle. Example: v (0.6,0.8) with roundness
      // 0.5 gives square (0.75,1), circle (0.6,0.8) and result (0.675,0.9).
      float a = 0f;
      float b,c=0f;
      float d = 0f;
      float e,f=0f;
      float g = Mathf.Abs(v.x)>0.0001f? v.y/v.x : 0f;
      float h = Mathf.Abs(v.y)>0.0001f? v.x/v.y : Mathf.Infinity;
      if(Mathf.Abs(g)<=1f)
      {
        a = v.x<0f? -1f : 1f;
        d = a*g;
      }
      // Both slopes are within 1 only when |x| equals |y|, and then this block decides.
      if(Mathf.Abs(h)<=1f)
      {
        d = v.y<0f? -1f : 1f;
        a = d*h;
      }
      // v must be non-zero, since w divides both components.
      float w = Mathf.Sqrt(v.x*v.x+v.y*v.y);
      c = v.x/w;
      f = v.y/w;
      b = c + (a-c) * (1f-roundness);
      e = f + (d-f) * (1f-roundness);
      return new Vector3(b,e,0f);
    }//getVector





  }//AimPath


  [System.Serializable]
  public class AimScreen
  {
    public float size;
    public float rad;
    public float ratio;
    public float sx;
    public float rx1;
    public float rx2;
    public float sy;
    public float ry1;
    public float ry2;
    //-----------------------------------

    public void
    reset(float inset1,float inset2)
    {
      // size is the full view height in local units and rad is half of it. ratio is read from the
      // current screen, so a resolution change needs another reset. Example at 16:9 with inset
      // 0.8: sx is about 17.78, rx1 about 8.09 and ry1 4.2.
      size = 10f;
      rad = 5f;
      ratio = (float)Screen.width / Screen.height;
      sy = size;
      sx = size*ratio;

      ry1 = rad-inset1;
      rx1 = rad*ratio-inset1;

      ry2 = rad-inset2;
      rx2 = rad*ratio-inset2;
    }//reset
  }//AimScreen
}
