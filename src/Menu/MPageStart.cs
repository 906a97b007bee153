/*
 * Builds the start page with four buttons and, while actions wait, turns a released button into a
 * page change or a quit. Start and opts both open pChoose, prepared in Start mode or in Erase
 * mode, setup opens pSetup, and exit calls Application.Quit. Each page change passes this, so the
 * called page's back button returns here.
 */
using UnityEngine;

using TCar.Save;

namespace TCar.Menu {

public class MPageStart : MenuPage { // Start

public MButton
		bstart = new MButton(),
		bsetup = new MButton(),
		bopts = new MButton(),
		bexit = new MButton();

public void init () {
	addButton (bstart.init (this, 1, MButtonKind.Dub2, MPath.bStartStart));
	addButton (bsetup.init (this, 1, MButtonKind.Dub2, MPath.bStartSetup));
	addButton (bopts.init (this, 1, MButtonKind.Dub2, MPath.bStartOpts));
	addButton (bexit.init (this, 1, MButtonKind.Dub2, MPath.bStartExit));
	adaptButtons();
	}

public void process () {
	if (actions > 0) {
		autoActions();

		if (bstart.released()) {
			pages.pChoose.prepare (GameShow.Mode.Start);
			browser.callPage (pages.pChoose, this);
			}
		if (bsetup.released()) browser.callPage (pages.pSetup, this);
		if (bopts.released()) {
			pages.pChoose.prepare (GameShow.Mode.Erase);
			browser.callPage (pages.pChoose, this);
			}
		if (bexit.released()) Application.Quit();

		applyChanges();
		}
	}

}
}
