using UnityEngine;
using System;

namespace TCar {
[Serializable]
public class CarActions
{
    public Item1 arrowL;
    public Item1 arrowR;
    public Item1 arrowU;
    public Item1 arrowD;
    public Item1 keyA;
    public Item1 keyL;
    public Item1 keyN;
    public Item1 keyR;
    public Item1 keyC;
    public Item1 keyD;
    public Item1 keyE;
    public Item1 keyT;
    public Item1 keyV;
    public Item1 keyEsc;
    public Item1 keyPause;
    public Item1 keyA1;
    public Item1 keyA2;
    public Item1 keyA3;
    public Item1 keyA4;
    public Item1 keyTop;
    public Item2 sboxH;
    public Item2 sboxV;
    public Item2 nav1;
    public Item2 nav2;
    public float turnAuto;

    [Serializable]
    public class Item1 {
        public int down;
        public int hold;
        public int up;
    }

    [Serializable]
    public class Item2 {
        public int down;
        public int hold;
        public Vector3 spos;
    }

    public CarActions() {
        arrowL = new Item1();
        arrowR = new Item1();
        arrowU = new Item1();
        arrowD = new Item1();
        keyA = new Item1();
        keyL = new Item1();
        keyN = new Item1();
        keyR = new Item1();
        keyC = new Item1();
        keyD = new Item1();
        keyE = new Item1();
        keyT = new Item1();
        keyV = new Item1();
        keyEsc = new Item1();
        keyPause = new Item1();
        keyA1 = new Item1();
        keyA2 = new Item1();
        keyA3 = new Item1();
        keyA4 = new Item1();
        keyTop = new Item1();
        sboxH = new Item2();
        sboxV = new Item2();
        nav1 = new Item2();
        nav2 = new Item2();
        clear ();
    }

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
        if (Input.GetKeyUp(KeyCode.V)) {
            keyV.up++;
        }
    }
}
}
