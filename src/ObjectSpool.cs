/*
 * init finds three fixed scene objects under SceneStatic/ObjectSpool and caches their ObjectInfo
 * components.
 */
using UnityEngine;
using TCar.Save;


namespace TCar
{
	public class ObjectSpool
	{
		public ObjectInfo oiCarMe  = null;
		public ObjectInfo oiHome00 = null;
		public ObjectInfo oiTree00 = null;


		public ObjectSpool()
		{
		}

		public void init()
		{
			// GameObject.Find returns null for a missing path, so the GetComponent call would then
			// throw.
			oiCarMe  = GameObject.Find("SceneStatic/ObjectSpool/CarMe" ).GetComponent<ObjectInfo>();
			oiHome00 = GameObject.Find("SceneStatic/ObjectSpool/Home00").GetComponent<ObjectInfo>();
			oiTree00 = GameObject.Find("SceneStatic/ObjectSpool/Tree00").GetComponent<ObjectInfo>();
		}
	}
}
