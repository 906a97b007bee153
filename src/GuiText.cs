/*
 * Keeps one Line per child of the texter object, with each text mirrored to an optional shadow
 * child, and counts their times down in updateFrame so that a timed message clears itself. The
 * Text overloads turn a bool or a number into a string, and wording builds the sentence from it.
 * init must run before any pop or updateFrame, since both index or walk lines.
 */
using UnityEngine;

namespace TCar
{
    // Timed messages on the lines of "GamePage/Dialogs/Texter" (its children in order:
    // 0 header, 1 middle, 2 and 3 footers; GuiMover slides 0, 2 and 3).
    // pop(pos, seconds, text) shows text on a line for seconds (-1: until replaced);
    // pop(Text...) shows a game notice on the middle line.
    public static class GuiText
    {
        /// <summary>
        /// These values index lines directly, so the texter needs at least four children in this
        /// order; a pop on a position with no child throws an IndexOutOfRangeException.
        /// </summary>
        public enum Pos { Head, Mid, Foot1, Foot2 }
        public enum Text { AutoDrive, HeadLights, UseFingers, EngineBroken, CarEmpty, CarFull, CarBroken, CarRevived, CantRevive, ItemLoaded, ItemBlocked, GoodCollected }

        public class Line
        {
            public GameObject go;
            public TextMesh tmesh, shadow;
            public float time;          // seconds left, < 0 stays

            public Line(GameObject go)
            {
                this.go = go;
                tmesh = go.GetComponent<TextMesh>();
                Transform sh = go.transform.Find("shadow");
                // A line without a shadow child keeps shadow null, and set then writes only the
                // main text.
                if (sh != null) shadow = sh.GetComponent<TextMesh>();
                set(string.Empty, -1f);
            }

            public void set(string text, float seconds)
            {
                tmesh.text = text;
                if (shadow != null) shadow.text = text;
                time = seconds;
            }
        }

        public const float noticeTime = 2f;
        public static Line[] lines;

        public static void init(GameObject texter)
        {
            GameObject[] gos = ObjectLoader.loadGameObjects(texter.transform);
            lines = new Line[gos.Length];
            for (int i = 0; i < gos.Length; i++) lines[i] = new Line(gos[i]);
        }

        public static void updateFrame()
        {
            foreach (Line l in lines)
            {
                if (l.time < 0f) continue;
                l.time -= Timing.dtime;
                // Clearing stores -1, so an expired line is skipped from then on; for example 2
                // seconds at 0.5 seconds per frame goes 1.5, 1, 0.5, 0 and empties on the fourth
                // frame.
                if (l.time <= 0f) l.set(string.Empty, -1f);
            }
        }

        public static void pop(Pos pos, float seconds, string text)
        {
            lines[(int)pos].set(text, seconds);
        }

        public static void pop(Text t)
        {
            pop(t, string.Empty);
        }

        public static void pop(Text t, bool on)
        {
            pop(t, on ? "On" : "Off");
        }

        public static void pop(Text t, float value)
        {
            // Shows no decimals and rounds to the nearest whole number, so 12.6 shows as 13.
            pop(t, value.ToString("0"));
        }

        public static void pop(Text t, string s)
        {
            pop(Pos.Mid, noticeTime, wording(t, s));
        }

        public static string wording(Text t, string s)
        {
            switch (t)
            {
                case Text.AutoDrive:     return "Auto Drive: " + s;
                case Text.HeadLights:    return "Head Lights: " + s;
                // Only the exact word One takes the singular, so a caller passing a digit such as
                // 1 gets Fingers.
                case Text.UseFingers:    return "Steering with " + s + (s == "One" ? " Finger" : " Fingers");
                case Text.EngineBroken:  return "The Engine is broken !";
                case Text.CarEmpty:      return "The Fuel Tank is empty !";
                case Text.CarFull:       return "The Fuel Tank is full";
                case Text.CarBroken:     return "The Car is broken !";
                case Text.CarRevived:    return "The Car is revived";
                case Text.CantRevive:    return "Reviving costs " + s + " Points !";
                case Text.ItemLoaded:    return s + " loaded";
                case Text.ItemBlocked:   return s + " can't be loaded: no room";
                case Text.GoodCollected: return "You collected " + s + " !";
            }
            // Reached only by a value outside the enum, which then shows s unchanged.
            return s;
        }
    }
}
