using TCar.Save;
using UnityEngine;

namespace TCar
{
    // The scene's decoration objects (the children of this object), shown as GameSetup.Grafix.useGroundDecoration says.
    public class SceneDecorator : MonoBehaviour
    {
        public static SceneDecorator o;

        public GameObject[] gobs;
        public bool shown;

        void Awake() {
            o = this;
        }
        public void init() {
            // Holds one entry per direct child. import maps saved decor k to child k, so the child
            // order must match the save and o.count must not exceed childCount.
            gobs = new GameObject[transform.childCount];
            for (int k = 0; k < gobs.Length; k++) gobs[k] = transform.GetChild(k).gameObject;
            show(GameSetup.Grafix.useGroundDecoration);
        }
        // places only: whether decorations show follows the setting, not the saved flag
        public void import(SaveDecors o) {
            for (int k = 0; k < o.count; k++) {
                Transform tm = gobs[k].transform;
                tm.position = o.decors[k].tm.position;
                tm.rotation = o.decors[k].tm.rotation;
                tm.localScale = o.decors[k].tm.locScale;
            }
        }
        public void updateFrame() {
            // The children are toggled only when the setting differs from the state last applied,
            // not on every frame.
            if (shown != GameSetup.Grafix.useGroundDecoration) show(!shown);
        }
        void show(bool on) {
            shown = on;
            for (int k = 0; k < gobs.Length; k++) gobs[k].SetActive(on);
        }
    }
}
