using UnityEngine;

namespace TCar
{
    // the road a car or router is on, and the roads ahead of it
    [System.Serializable]
    public class RoadQuad
    {
        public GameObject now;
        public GameObject left;
        public GameObject middle;
        public GameObject right;
    }

    // the router's pointer: takes the place and heading of a road or car
    [System.Serializable]
    public class RoadVector
    {
        public GameObject go;

        /// <summary>
        /// Copies world position and rotation only. The scale and parent of go are left as they
        /// are.
        /// </summary>
        public void assign(Transform tm) {
            go.transform.position = tm.position;
            go.transform.rotation = tm.rotation;
        }
    }
}
