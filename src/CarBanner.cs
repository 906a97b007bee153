using TCar.Save;
using UnityEngine;

namespace TCar
{
    // the three-line text over a car, on its child "Complex/Banner" where it has one
    [System.Serializable]
    public class CarBanner
    {
        public TextMesh tmesh;
        public string lines = string.Empty;

        /// <summary>
        /// A car without a Complex/Banner child leaves tmesh null, and updateText then does
        /// nothing.
        /// </summary>
        public void init(CarControl cc) {
            Transform tm = cc.gob.transform.Find("Complex/Banner");
            tmesh = (tm != null) ? tm.gameObject.GetComponentInChildren<TextMesh>() : null;
        }
        // SaveBanner holds nothing: the handed-out text stays
        public void import(SaveBanner o) {
            updateText();
        }
        public void handout(ThreeLiners threels) {
            // Cars get the texts in turn and wrap around: with four texts, the fifth car gets the
            // first again. An empty list makes the modulo throw.
            lines = threels.list[threels.next++ % threels.list.Length];
            updateText();
        }
        public void updateText() {
            if (tmesh != null) {
                tmesh.text = lines;
            }
        }
    }

    // the banner texts, handed out to the cars in turn
    public class ThreeLiners
    {
        public string[] list;
        public int next;

        public void createList() {
            list = new string[] {
                "Knight Shields\nLight Armour\nViking Helmets",
                "Magic Lamps\nMagic Wands\nMagic Scrolls",
                "Short Swords\nSmall Axes\nWestern Hats",
                "Gold Stones\nHeart Stones\nBest Prices"
            };
            // Restart the hand-out at the first text.
            next = 0;
        }
    }
}
