/*
 * A serializable steering icon record: a GameObject paired with two Vector3 values.
 */
using UnityEngine;

namespace TCar
{
    [System.Serializable]
	public struct SteerIcon
	{
        public GameObject go;
        public Vector3 sp;
        public Vector3 ofs;
    }
}
