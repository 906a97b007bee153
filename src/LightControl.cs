using UnityEngine;

namespace TCar
{
    // The sun and the ground light, children "Solar" and "Ground"; CarNuker's Lumen dims and restores them.
    public class LightControl : MonoBehaviour
    {
        public static LightControl o;

        public SceneLight solar = new SceneLight();
        public SceneLight ground = new SceneLight();

        void Awake() {
            // The last awoken instance becomes the shared one.
            o = this;
        }
        public void init() {
            solar.init(transform.Find("Solar"));
            ground.init(transform.Find("Ground"));
        }
    }

    [System.Serializable]
    public class SceneLight
    {
        public Light light;
        public float intensity;         // the scene's own intensity, level 1

        /// <summary>
        /// Captures the current intensity as the level-1 baseline. Calling it again after dimming
        /// would keep the dimmed value.
        /// </summary>
        public void init(Transform tm) {
            light = tm.GetComponent<Light>();
            intensity = light.intensity;
        }
        /// <summary>
        /// Scales from the baseline: 1 restores it, 0 turns the light off.
        /// </summary>
        public void set(float level) {
            light.intensity = intensity * level;
        }
    }
}
