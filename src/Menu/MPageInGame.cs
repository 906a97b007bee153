using UnityEngine;

using TCar.Save;

namespace TCar.Menu {
//

public class MPageInGame : MenuPage { // InGame options

public MButton 
		bback = new MButton(),
		bcont = new MButton(),
		bsave = new MButton(),
		bload = new MButton(),
		bleave = new MButton();

//

public MPageInGame() {}

public void init () {
	addButton (bback.init (this, 2, MButtonKind.Std, MPath.bInGameBack));
	addButton (bcont.init (this, 1, MButtonKind.Dub2, MPath.bInGameCont));
	addButton (bsave.init (this, 1, MButtonKind.Dub2, MPath.bInGameSave));
	addButton (bload.init (this, 1, MButtonKind.Dub2, MPath.bInGameLoad));
	addButton (bleave.init (this, 1, MButtonKind.Dub2, MPath.bInGameLeave));

	adaptButtons();
	}

// N.B. GameCon (game loop) needs to know if it should leave the menu.
// MenuCon.actions.leave is set to leave the menu
public void process() {
	// Back and continue act on press; save, load and leave on release.
	if (actions > 0) { 
		autoActions();
		
		// return button puts user into the game again
		if (bback.pressed()) {
			possiblyReturnToGame();
			// When the page came from the game, only the leave flag is set and no page is called.
			// Otherwise it returns to the calling page.
			if (pBack.pid != PageID.iGame) browser.callPage (pBack);
			}

		// continue button puts user into the game again
		if (bcont.pressed()) possiblyReturnToGame();
		
		// save button asks for confirmation
		if (bsave.released()) {
			// The values 1 and 3 match the bid cases in MPageConfirm.buttonsPrepare(MPageInGame):
			// 1 save, 3 leave.
			pages.actionOptionsFile (1);
			browser.callPage (pages.pConfirm, this);
			}
		
		// load button shows the load dialog
		if (bload.released()) {
			pages.actionOptionsFile (2);
			browser.callPage (pages.pChoose, this);
			}
		
		// leave button puts user out of game
		if (bleave.released()) {
			pages.actionOptionsLeave (3);
			browser.callPage (pages.pConfirm, this);
			}
		
		// applyChanges runs only while actions > 0, unlike MPageConfirm.
		applyChanges();
		}
	}

//
void possiblyReturnToGame() {
	// going back to the game marks the menu to be left
	if (pBack.pid == PageID.iGame) MenuCon.actions.leave = true;
	}

} // end class
} // end package
