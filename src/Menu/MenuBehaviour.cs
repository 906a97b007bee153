using UnityEngine;

namespace TCar.Menu {

// The menu's component: its transform holds the page trees pZero, pStart, pChoose, pSetup, pInGame, pConfirm
public class MenuBehaviour : MonoBehaviour {
    /// <summary>
    /// Registers itself as MenuCon.o; when several instances wake, the last one wins.
    /// </summary>
    private void Awake() {
        MenuCon.o = this;
    }
}
}
