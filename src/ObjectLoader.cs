using UnityEngine;

namespace TCar
{
    // Scene lookups by path; children are returned in their order.
    public static class ObjectLoader
    {
        // root object of the scene at path ("A/B" or "A/B/"), null if absent
        public static Transform findTransform(string path)
        {
            // The trailing slash is trimmed before GameObject.Find, which finds active objects
            // only.
            GameObject go = GameObject.Find(path.TrimEnd('/'));
            return go == null ? null : go.transform;
        }

        // object at path below root, null if absent
        public static GameObject loadGameObject(Transform root, string path)
        {
            // Searches below root only. A path like "X/Y" is followed child by child.
            Transform t = root.Find(path);
            return t == null ? null : t.gameObject;
        }

        /// <summary>
        /// One entry per direct child, in sibling order, without grandchildren. A childless root
        /// gives an empty array.
        /// </summary>
        public static GameObject[] loadGameObjects(Transform root)
        {
            GameObject[] gos = new GameObject[root.childCount];
            for (int i = 0; i < gos.Length; i++)
                gos[i] = root.GetChild(i).gameObject;
            return gos;
        }

        /// <summary>
        /// The child at path must exist, or the call fails.
        /// </summary>
        public static GameObject[] loadGameObjects(Transform root, string path)
        {
            return loadGameObjects(root.Find(path));
        }

        /// <summary>
        /// Each liner gets its position in gos as its index.
        /// </summary>
        public static PanelLiner[] loadLiners(GameObject[] gos)
        {
            PanelLiner[] liners = new PanelLiner[gos.Length];
            for (int i = 0; i < gos.Length; i++)
                liners[i] = new PanelLiner(gos[i], i);
            return liners;
        }

        public static PanelSprite[] loadSprites(GameObject[] gos)
        {
            PanelSprite[] sprites = new PanelSprite[gos.Length];
            for (int i = 0; i < gos.Length; i++)
                sprites[i] = new PanelSprite(gos[i]);
            return sprites;
        }
    }
}
