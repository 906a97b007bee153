using UnityEngine;

namespace TCar
{
    // Colour scale: the added colours spread evenly over 0..1, color(t) blends the two around t.
    public class ColorGrade
    {
        public Color[] cols = new Color[0];

        public void add(Color c)
        {
            System.Array.Resize(ref cols, cols.Length + 1);
            cols[cols.Length - 1] = c;
        }

        public Color color(float t)
        {
            float f = Mathf.Clamp01(t) * (cols.Length - 1);
            // Needs at least two colours. Min keeps i + 1 in range at t = 1: with 3 colours f = 2,
            // i is capped to 1, and weight 1 gives cols[2].
            int i = System.Math.Min((int)f, cols.Length - 2);
            return Color.Lerp(cols[i], cols[i + 1], f - i);
        }
    }
}
