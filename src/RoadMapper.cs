/*
 * Spatial index of road pieces on a grid of 10-unit square fields, plus a per-car router that
 * picks nearby roads. The caller sizes the grid with initialize, fills all.roads, then calls
 * mapRoads. That registers each road in every field hit by a 3 by 3 sample of points 5 units apart
 * around it. RoadRouter asks findQuadAt for the field five units ahead of a car and takes the
 * closest road to left, middle and right probe points. updateRoadNow turns the router's vector
 * object to match a chosen road.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq;

namespace TCar
{
  /******************************************************************************/
  public class MapperQuad
  {
    public  ArrayList         roads = new ArrayList();
    public  int               id = -1;
    /**************************************/
    public void addNew(GameObject road)
    {
      int insID = road.GetInstanceID();
      // id keeps only the last road added, so only an immediate repeat is skipped; since mapRoads
      // makes all nine calls for one road before the next, each field stores a road at most once.
      if (id != insID)
      {
        id = insID;
        roads.Add(road);
      }
    }
  }
  /******************************************************************************/
  public class RoadMapper : MonoBehaviour
  {
    public  MapperQuad[]      quads;
    public  MapperQuad        all = new MapperQuad();
    public  int               quadCx;
    public  int               quadCz;

    /**************************************/
    public void initialize(int fieldCountX, int fieldCountZ)
    {
      quadCx  = fieldCountX;
      quadCz  = fieldCountZ;
      // Fields are stored row by row along z: the field at column x and row z sits at z times
      // quadCx plus x.
      quads   = new MapperQuad[quadCx * quadCz];
      for (int i = 0; i < quads.Length; i++)
      { 
        quads[i] = new MapperQuad();
      }
    }
    /**************************************/
    public void mapRoads()
    {
      for (int i = 0; i < all.roads.Count; i++)
      {
        GameObject  road    = all.roads[i] as GameObject;
        Vector3     pos     = road.transform.position;
        // Offsets of 5 are half a field, so the nine sample points reach every field a road piece
        // near a field edge overlaps.
        Vector3     raster  = Vector3.right   * 5;
        Vector3     vertic  = Vector3.forward * 5;
        addNew(road, pos);
        addNew(road, pos - vertic);
        addNew(road, pos - raster - vertic);
        addNew(road, pos - raster);
        addNew(road, pos + raster - vertic);
        addNew(road, pos + raster);
        addNew(road, pos - raster + vertic);
        addNew(road, pos + vertic);
        addNew(road, pos + raster + vertic);
      }
    }
    /**************************************/
    private void showRoadMap()
    {
      int roadSum = 0;
      Debug.Log("Roadmap.Roads = " + all.roads.Count);
      Debug.Log("Roadmap.Fields = " + quads.Length);
      for (int i = 0; i < quads.Length; i++)
      { 
        int count = quads[i].roads.Count;
        Debug.Log("Field " + i + " Road = " + count);
        roadSum += count;
      }
      Debug.Log("Roadmap.Fields.RoadSum = " + roadSum);
    }
    /**************************************/
    public MapperQuad findQuadAt(Vector3 pos)
    { 
      // Field 0 starts at -60, so the 12 by 24 grid covers x from -60 to 60 and z from -60 to 180;
      // for example x = -55 gives column 0 and x = 65 gives column 12, which is out of range.
      int numx    = Mathf.FloorToInt((pos.x + 60) / 10);
      int numz    = Mathf.FloorToInt((pos.z + 60) / 10);
      bool valid  = ((numx >= 0) & (numx < quadCx)) & ((numz >= 0) & (numz < quadCz));
      // Positions off the grid give null, so addNew silently drops them and the router finds no
      // roads there.
      return valid ? quads[numz * quadCx + numx] : null;
    }
    /**************************************/
    public void addNew(GameObject road, Vector3 pos)
    {
      MapperQuad qd = findQuadAt(pos);
      if (qd != null)
      {
        qd.addNew(road);
      }
    }
  }
  /******************************************************************************/
  [System.Serializable]
  public class RoadRouter
  {
    [HideInInspector] public bool       update = true;
    public  RoadQuad    roads;
    public  RoadVector  vector;
    private Transform   router;

    public void init(Transform tm)
    {
      // Requires a child named Router holding a child named Vector.
      router                    = tm.Find("Router");
      vector.go                 = router.Find("Vector").gameObject;
    }
    /**************************************/
    public void start(Transform tm)
    { 
      // A null transform is ignored; otherwise the current road is cleared and the vector object
      // is moved onto the transform.
      if (tm != null)
      {
        roads.now = null;
        vector.assign(tm);
      }
    }
    /**************************************/
    public bool haveRoad()
    {
      return (roads.now != null);
    }
    /**************************************/
    public void findRoadsAhead(Transform t, RoadMapper mapper)
    {
      // Probes sit 5 units ahead of the car, with side probes 1.25 units to either side.
      Vector3 fora = t.position + t.forward * 5;
      MapperQuad qd = mapper.findQuadAt(fora);
      if (qd != null)
      { 
        Vector3 vl = fora - t.right *  1.25f;
        Vector3 vm = fora                  ;
        Vector3 vr = fora + t.right *  1.25f;
        Vector3 r1 = Vector3.zero;
        // Best distances start at 1000, so a probe keeps null if no road in the field is closer
        // than that.
        Vector3 r2 = Vector3.one * 1000;
        // The three picks are cleared only when a field exists; off the grid the previous picks
        // stay.
        roads.left   = null;
        roads.middle = null;
        roads.right  = null;
        for (int i = 0; i < qd.roads.Count; i++)
        {
          GameObject go = qd.roads[i] as GameObject;
          r1.x = Vector3.Distance(vl, go.transform.position);
          r1.y = Vector3.Distance(vm, go.transform.position);
          r1.z = Vector3.Distance(vr, go.transform.position);
          // Strict comparisons keep the earlier road in the list when two are equally close.
          if (r1.x < r2.x) { r2.x = r1.x; roads.left   = go; }
          if (r1.y < r2.y) { r2.y = r1.y; roads.middle = go; }
          if (r1.z < r2.z) { r2.z = r1.z; roads.right  = go; }
        }
      }
    }
    /**************************************/
    public void updateRoadNow(GameObject road)
    {
      if (road != null)
      {
        float dot   = Vector3.Dot(vector.go.transform.forward, road.transform.forward);
        // Unity's Sign returns 1 for zero, so a road at right angles keeps its own facing; a
        // negative dot flips the vector 180 degrees so it keeps pointing the way it was
        // travelling.
        float sig   = Mathf.Sign(dot);
        vector.assign(road.transform);
        if (sig < 0)
        {
          vector.go.transform.Rotate(0, 180, 0);
        }
        roads.now   = road;
      }
    }
  }
}
