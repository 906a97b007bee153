using UnityEngine;

namespace TCar.Menu {

public class MenuActions {

public bool leave; // set by a page to leave the menu and return to the game

}

public static class MenuCon {

public static MenuBehaviour o;
public static MPages pages;
public static MBrowser browser;
public static MenuActions actions;
public static bool pointerUp; // the pointer was lifted this frame: every pressed button goes up

/// <summary>
/// Each call creates fresh actions, browser and pages, which drops all earlier menu state.
/// </summary>
public static void init () {
	actions = new MenuActions();
	browser = new MBrowser();
	pages = new MPages();
	pages.init();
	}

// called by GameCon.enterMenu: the world pauses under the menu, the page is shown
public static void enterAtPage (PageID pid) {
	// The world is paused before the page is shown, and the page opens over pages.pGame.
	GameCon.changePauseMode (1);
	browser.callPage (pages.all[(int)pid], pages.pGame);
	}

/// <summary>
/// Does nothing while no page is shown. Pointer and Escape reach the page before page.run. A leave
/// request raised during the frame is handled after it, in the same frame.
/// </summary>
public static void updateFrame() {
	MenuPage page = browser.page;
	if (page == null) return;

	// Reset every frame, so it is true only in the frame in which a press ended.
	pointerUp = false;
	// Touch and mouse are exclusive: with touch support on, mouse buttons are ignored.
	if (GameSetup.Controls.touchSupport) {
		for (int i = 0; i < Input.touchCount; i++) {
			Touch t = Input.touches[i];
			if (t.phase == TouchPhase.Began) pointer (page, 1, t.position);
			if (t.phase == TouchPhase.Ended | t.phase == TouchPhase.Canceled) pointer (page, -1, t.position);
			}
		}
	else {
		if (Input.GetMouseButtonDown (0)) pointer (page, 1, Input.mousePosition);
		if (Input.GetMouseButtonUp (0)) pointer (page, -1, Input.mousePosition);
		}
	if (page.bkey != null) {
		if (Input.GetKeyDown (KeyCode.Escape)) page.bkey.action (1);
		if (Input.GetKeyUp (KeyCode.Escape)) page.bkey.action (-1);
		}

	page.run();
	if (actions.leave) leave();
	}

// the button under the pointer (layer Menu, seen by the GUI camera) gets the action, else the screen button
static void pointer (MenuPage page, int direction, Vector3 spos) {
	Camera cam = GuiControl.o.guiCamera;
	RaycastHit hit;
	MButton button = null;
	// A hit on a collider that belongs to no button of this page also falls back to the screen
	// button.
	if (Physics.Raycast (cam.ScreenPointToRay (spos), out hit, cam.farClipPlane, LayerMasks.onlyMenu)) {
		button = page.findButton (hit.collider.transform);
		}
	(button ?? page.bscreen).action (direction);
	if (direction < 0) pointerUp = true;
	}

// the menu is hidden and the game goes on, with the HUD's upper row (pause, header) slid in
static void leave() {
	// Cleared first, so one request leaves the menu only once.
	actions.leave = false;
	browser.callPage (null);
	GameCon.changeMenuMode (-1);
	GameCon.changePauseMode (-1);
	GameControl.o.guiCon.changeMask (0, 1, 0);
	}

}
}
