// The host example: does the engine's part for TCar. It builds the scene (Scene.cs), starts
// GameControl, steps the frames and feeds the keys and taps of a script file or of stdin:
//   key K | hold K N | tap PATH | tap screen | press PATH N [DX DY] | drag PATH PATH | wait N | show PATH | quit
// It prints what a player sees and hears: on-screen texts as they appear or change, sounds as
// they start, and the Debug lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TCar.Play
{
    public static class Program
    {
        /// <summary>
        /// Each step advances the game by 1/30 s, so "wait 30" is one second of game time.
        /// </summary>
        public const float frameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            string file = null;
            string data = Environment.GetEnvironmentVariable("TCAR_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "tcar-data");
            for (int i = 0; i < args.Length; i++)
            {
                // "--data" takes the next argument. Any other argument is the script file, and the
                // last one wins.
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else file = args[i];
            }
            TextReader input = file != null ? new StreamReader(file) : Console.In;
            Player player = new Player(Console.Out, data);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!player.command(line)) break;
            }
            // Reading ends at end of input, on quit, or when the game quits; the exit code is 0 in
            // every case.
            return 0;
        }
    }

    // One running game: the scene, the frame loop, the commands and what they print.
    public class Player
    {
        TextWriter output;
        /// <summary>
        /// This holds the last text seen per TextMesh. One not yet seen reads as null, so its first
        /// non-empty text prints.
        /// </summary>
        Dictionary<TextMesh, string> shown = new Dictionary<TextMesh, string>();

        public Player(TextWriter output, string dataPath)
        {
            this.output = output;
            // The engine is reset and the sound and log hooks are set before the scene is built.
            // Anything played or logged while building and activating is printed.
            Engine.reset();
            Engine.setScreen(800, 480);
            Engine.setDataPath(dataPath);
            Engine.played = a => output.WriteLine("sound " + a.name);
            Engine.logged = output.WriteLine;
            Scene.build();
            // One frame is stepped at once, so the starting texts are printed before the first
            // command.
            step(1);
        }

        public bool command(string line)
        {
            string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            string arg = w.Length > 1 ? w[1].Trim() : "";
            switch (w[0])
            {
                case "key": hold(arg, 1); break;
                case "hold":
                    string[] kn = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    hold(kn[0], int.Parse(kn[1])); break;
                case "tap": tap(arg); break;
                case "press":
                    string[] pa = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // DX and DY are read only when both are given; with one alone, both stay 0.
                    // The invariant culture makes "0.5" parse the same on every locale.
                    tap(pa[0], int.Parse(pa[1]), pa.Length > 3 ? float.Parse(pa[2], CultureInfo.InvariantCulture) : 0, pa.Length > 3 ? float.Parse(pa[3], CultureInfo.InvariantCulture) : 0); break;
                case "drag":
                    string[] dg = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    drag(dg[0], dg[1]); break;
                case "wait": step(int.Parse(arg)); break;
                case "show": show(arg); break;
                case "quit": return false;
                default: output.WriteLine("? " + line); break;
            }
            // This ends the input loop once the game has set Engine.quit, even after a command
            // that worked.
            return !Engine.quit;
        }

        public void step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.step(Program.frameTime);
                printTexts();
            }
        }

        void hold(string key, int frames)
        {
            // Key names match KeyCode names, with case ignored; "key K" holds for one frame.
            KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), key, true);
            Engine.setKey(k, true);
            step(frames);
            // The key-up is seen only by the next stepped frame, which a later command steps.
            Engine.setKey(k, false);
        }

        // mouse down on the first object, moved over 10 frames, up on the second ("screen": a corner of the
        // screen); the second is found after the press, which may show it
        void drag(string from, string to)
        {
            Vector3? a = point(from), b = null;
            if (a != null)
            {
                Engine.setMouse(a.Value, true);
                step(1);
                b = point(to);
            }
            // A failed drag still releases the mouse, at the press point or at the origin if
            // nothing was pressed. It also steps a frame, so no press is left down for the next
            // command.
            if (b == null) { Engine.setMouse(a ?? Vector3.zero, false); step(1); output.WriteLine("drag: " + (a == null ? from : to) + " is not on screen"); return; }
            // Frame i puts the pointer i tenths of the way, so the tenth move lands on the target
            // itself before the release there.
            for (int i = 1; i <= 10; i++)
            {
                Engine.setMouse(Vector3.Lerp(a.Value, b.Value, i / 10f), true);
                step(1);
            }
            Engine.setMouse(b.Value, false);
            step(1);
        }

        Vector3? point(string path)
        {
            // Screen pixels count from the bottom-left, so this point is 2 pixels in from that
            // corner.
            if (path == "screen") return new Vector3(2, 2, 0);
            GameObject go = find(path);
            Camera cam = go == null ? null : cameraFor(go);
            if (cam == null) return null;
            Vector3 p = cam.WorldToScreenPoint(go.transform.position);
            // z is dropped, because the mouse takes screen x and y only.
            return new Vector3(p.x, p.y, 0);
        }

        // tap PATH, or "tap screen" (a corner without buttons); press PATH N [DX DY]: pressed on the object
        // for 2 frames, then dragged by DX DY (world units) and held there N frames (held where pressed if it has left the screen)
        void tap(string path, int frames = 1, float dx = 0, float dy = 0)
        {
            Vector3? a = point(path);
            if (a == null) { output.WriteLine("tap: " + path + " is not on screen"); return; }
            Vector3 p = a.Value;
            Engine.setMouse(p, true);
            // A long press holds two frames before moving; a tap holds one.
            step(frames > 1 ? 2 : 1);
            if (frames > 1)
            {
                GameObject go = find(path);
                Camera cam = go == null ? null : cameraFor(go);
                // The object is looked up again after the press frames, as it may have moved. The
                // offset is added in world space and projected. Without a camera the pointer stays
                // where it was pressed.
                if (cam != null) p = cam.WorldToScreenPoint(go.transform.position + new Vector3(dx, dy, 0));
                Engine.setMouse(new Vector3(p.x, p.y, 0), true);
                step(frames);
            }
            Engine.setMouse(new Vector3(p.x, p.y, 0), false);
            step(1);
        }

        // The enabled camera that shows the object: the one whose pointer ray hits it first.
        Camera cameraFor(GameObject go)
        {
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                if (!cam.enabled) continue;
                Vector3 p = cam.WorldToScreenPoint(go.transform.position);
                // A z of zero or less puts the object behind the camera. Points off the screen are
                // skipped.
                if (p.z <= 0 || p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) continue;
                RaycastHit hit;
                // A hit counts if the collider is on the object or on any of its children. Another
                // object's collider in front hides it from that camera.
                if (Physics.Raycast(cam.ScreenPointToRay(p), out hit, cam.farClipPlane) && under(hit.collider.transform, go.transform)) return cam;
            }
            return null;
        }

        static bool under(Transform t, Transform root)
        {
            for (; t != null; t = t.parent) if (t == root) return true;
            return false;
        }

        void show(string path)
        {
            GameObject go = find(path);
            if (go == null) { output.WriteLine("show " + path + ": none"); return; }
            Transform t = go.transform;
            output.WriteLine("show " + path + ": position " + t.position.ToString("F2") + " heading " + t.eulerAngles.y.ToString("F1")
                + (go.activeInHierarchy ? " shown" : " hidden"));
        }

        public static GameObject find(string path)
        {
            // When GameObject.Find gives nothing, the first part of the path is matched by name
            // against objects without a parent. The rest is then looked up under it with
            // Transform.Find.
            GameObject go = GameObject.Find(path);
            if (go != null) return go;
            string[] parts = path.Split('/', 2);
            foreach (GameObject root in Object.FindObjectsOfType<GameObject>())
            {
                if (root.name == parts[0] && root.transform.parent == null)
                {
                    Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                    if (t != null) return t.gameObject;
                }
            }
            return null;
        }

        // the text's name, after its button or label where it is a part of one ("start/b1/text")
        static string label(Transform t)
        {
            string n = t.name;
            // The test runs on the joined name, so it climbs while the latest parent's name starts
            // with "text" or "b". It climbs at most two levels.
            for (int i = 0; i < 2 && t.parent != null && (n.StartsWith("text") || n.StartsWith("b")); i++)
            {
                t = t.parent;
                n = t.name + "/" + n;
            }
            return n;
        }

        // Each active text on screen, printed when it appears or changes (its shadows left out).
        void printTexts()
        {
            foreach (TextMesh tm in Object.FindObjectsOfType<TextMesh>())
            {
                // Names starting with "sh" are the shadow and shade copies the scene adds under
                // texts, labels and nodes. Printing them would repeat every line.
                if (tm.name.StartsWith("sh")) continue;
                string last;
                shown.TryGetValue(tm, out last);
                if (tm.text != last)
                {
                    shown[tm] = tm.text;
                    // Empty texts are recorded but not printed. Line breaks become " / " to keep
                    // one output line per text.
                    if (!string.IsNullOrEmpty(tm.text)) output.WriteLine("text " + label(tm.transform) + ": " + tm.text.Replace("\n", " / "));
                }
            }
        }
    }
}
