/*
 * Collects input for the car as integer counters per key or touch area. addKeyboardInputs raises
 * them from Unity's Input polling, and clear drops them back to zero. Each KeyInput counts frames
 * in which a key went down, was held or was released, and each TouchInput adds a start position.
 * The counters only grow until clear runs, so a value above zero means the event happened at least
 * once since the last clear. A caller therefore reads them after polling and clears them before
 * the next round.
 */
using UnityEngine;
using System;

namespace TCar {
[Serializable]
public class CarActions
{
    /// <summary>
    /// The four arrow inputs also accept numeric keypad 8, 5, 4 and 6, and they count held frames
    /// in down rather than press events.
    /// </summary>
    public KeyInput arrowL;
    public KeyInput arrowR;
    public KeyInput arrowU;
    public KeyInput arrowD;
    public KeyInput keyA;
    public KeyInput keyL;
    public KeyInput keyN;
    public KeyInput keyR;
    public KeyInput keyC;
    public KeyInput keyD;
    public KeyInput keyE;
    public KeyInput keyT;
    public KeyInput keyV;
    public KeyInput keyEsc;
    public KeyInput keyPause;
    public KeyInput keyA1;
    public KeyInput keyA2;
    public KeyInput keyA3;
    public KeyInput keyA4;
    public KeyInput keyTop;
    public TouchInput sboxH;
    public TouchInput sboxV;
    public TouchInput nav1;
    public TouchInput nav2;
    public float turnAuto;

    /// <summary>
    /// Counters rather than flags, so several polls between clears add up: polling twice while a
    /// key stays held leaves hold at 2.
    /// </summary>
    [Serializable]
    public class KeyInput {
        public int down;
        public int hold;
        public int up;
    }

    [Serializable]
    public class TouchInput {
        public int down;
        public int hold;
        public Vector3 spos;
    }

    /// <summary>
    /// Every nested input is allocated before clear runs, because clear and addKeyboardInputs write
    /// into them without null checks, and callers can read any member right after construction.
    /// </summary>
    public CarActions() {
        arrowL = new KeyInput();
        arrowR = new KeyInput();
        arrowU = new KeyInput();
        arrowD = new KeyInput();
        keyA = new KeyInput();
        keyL = new KeyInput();
        keyN = new KeyInput();
        keyR = new KeyInput();
        keyC = new KeyInput();
        keyD = new KeyInput();
        keyE = new KeyInput();
        keyT = new KeyInput();
        keyV = new KeyInput();
        keyEsc = new KeyInput();
        keyPause = new KeyInput();
        keyA1 = new KeyInput();
        keyA2 = new KeyInput();
        keyA3 = new KeyInput();
        keyA4 = new KeyInput();
        keyTop = new KeyInput();
        sboxH = new TouchInput();
        sboxV = new TouchInput();
        nav1 = new TouchInput();
        nav2 = new TouchInput();
        clear ();
    }

    /// <summary>
    /// Zeroes down and hold of the inputs, the touch start positions and turnAuto. The up counter
    /// is reset only for keyV, the one key whose release addKeyboardInputs records.
    /// </summary>
    public void clear() {
        arrowL.down = 0;
        arrowL.hold = 0;
        arrowR.down = 0;
        arrowR.hold = 0;
        arrowU.down = 0;
        arrowU.hold = 0;
        arrowD.down = 0;
        arrowD.hold = 0;
        keyA.down = 0;
        keyA.hold = 0;
        keyL.down = 0;
        keyL.hold = 0;
        keyN.down = 0;
        keyN.hold = 0;
        keyR.down = 0;
        keyR.hold = 0;
        keyC.down = 0;
        keyC.hold = 0;
        keyD.down = 0;
        keyD.hold = 0;
        keyE.down = 0;
        keyE.hold = 0;
        keyT.down = 0;
        keyT.hold = 0;
        keyV.down = 0;
        keyV.hold = 0;
        keyV.up = 0;
        keyEsc.down = 0;
        keyPause.down = 0;
        keyPause.hold = 0;
        keyA1.down = 0;
        keyA1.hold = 0;
        keyA2.down = 0;
        keyA2.hold = 0;
        keyA3.down = 0;
        keyA3.hold = 0;
        keyA4.down = 0;
        keyA4.hold = 0;
        keyTop.down = 0;
        keyTop.hold = 0;
        nav1.down = 0;
        nav1.hold = 0;
        nav1.spos = Vector2.zero;
        nav2.down = 0;
        nav2.hold = 0;
        nav2.spos = Vector2.zero;
        sboxH.down = 0;
        sboxH.hold = 0;
        sboxH.spos = Vector2.zero;
        sboxV.down = 0;
        sboxV.hold = 0;
        sboxV.spos = Vector2.zero;
        turnAuto = 0;
    }

    /// <summary>
    /// Adds this frame's keyboard state to the counters without clearing them first. The
    /// non-short-circuit | still acts as a plain OR, so either the arrow or its keypad twin counts,
    /// and pressing both adds only one.
    /// </summary>
    public void addKeyboardInputs() {
        if (Input.GetKey(KeyCode.UpArrow) | Input.GetKey(KeyCode.Keypad8)) {
            arrowU.down++;
        }
        if (Input.GetKey(KeyCode.DownArrow) | Input.GetKey(KeyCode.Keypad5)) {
            arrowD.down++;
        }
        if (Input.GetKey(KeyCode.LeftArrow) | Input.GetKey(KeyCode.Keypad4)) {
            arrowL.down++;
        }
        if (Input.GetKey(KeyCode.RightArrow) | Input.GetKey(KeyCode.Keypad6)) {
            arrowR.down++;
        }

        // Letter, Escape, P and digit keys raise down only on the frame the key is pressed,
        // through GetKeyDown. Escape, P and the digits have no hold tracking.
        if (Input.GetKeyDown(KeyCode.A)) {
            keyA.down++;
        }
        if (Input.GetKeyDown(KeyCode.N)) {
            keyN.down++;
        }
        if (Input.GetKeyDown(KeyCode.L)) {
            keyL.down++;
        }
        if (Input.GetKeyDown(KeyCode.R)) {
            keyR.down++;
        }
        if (Input.GetKeyDown(KeyCode.C)) {
            keyC.down++;
        }
        if (Input.GetKeyDown(KeyCode.D)) {
            keyD.down++;
        }
        if (Input.GetKeyDown(KeyCode.E)) {
            keyE.down++;
        }
        if (Input.GetKeyDown(KeyCode.T)) {
            keyT.down++;
        }
        if (Input.GetKeyDown(KeyCode.V)) {
            keyV.down++;
        }
        if (Input.GetKeyDown(KeyCode.Escape)) {
            keyEsc.down++;
        }
        if (Input.GetKeyDown(KeyCode.P)) {
            keyPause.down++;
        }
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            keyA1.down++;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            keyA2.down++;
        }
        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            keyA3.down++;
        }
        if (Input.GetKeyDown(KeyCode.Alpha4)) {
            keyA4.down++;
        }
        // hold uses GetKey, so on the press frame a letter raises both down and hold, and each
        // later held frame raises hold only.
        if (Input.GetKey(KeyCode.A)) {
            keyA.hold++;
        }
        if (Input.GetKey(KeyCode.N)) {
            keyN.hold++;
        }
        if (Input.GetKey(KeyCode.L)) {
            keyL.hold++;
        }
        if (Input.GetKey(KeyCode.R)) {
            keyR.hold++;
        }
        if (Input.GetKey(KeyCode.C)) {
            keyC.hold++;
        }
        if (Input.GetKey(KeyCode.D)) {
            keyD.hold++;
        }
        if (Input.GetKey(KeyCode.E)) {
            keyE.hold++;
        }
        if (Input.GetKey(KeyCode.T)) {
            keyT.hold++;
        }
        if (Input.GetKey(KeyCode.V)) {
            keyV.hold++;
        }
        // V is the only key whose release is counted, in up.
        if (Input.GetKeyUp(KeyCode.V)) {
            keyV.up++;
        }
    }
}
}
