/*
 * Creates every menu page and wires them together. init gives each page its PageID and the shared
 * MPages, then builds the buttons of each page, hooks its process as run and sets the Escape
 * button to its back button. MPageZero only initializes template buttons, which it never adds to
 * its list. The action methods react to game slot and options choices by giving pConfirm a mode
 * and the calling page.
 */
using UnityEngine;

using TCar.Save;

namespace TCar.Menu {

// the skin buttons: down looks (MButton) and game slot looks (MPageChoose)
public class MPageZero : MenuPage {

public MButton
		bdownStd = new MButton(),
		bdownDuo1 = new MButton(),
		bdownDuo2 = new MButton(),
		bgameNew = new MButton(),
		bgamePrev = new MButton(),
		bgameFresh = new MButton(),
		bgameSaved = new MButton(),
		bgameEmpty = new MButton();

public void init () {
	bdownStd.init (this, 0, MButtonKind.Std, MPath.bZeroDownStd);
	bdownDuo1.init (this, 0, MButtonKind.Dub1, MPath.bZeroDownDuo1);
	bdownDuo2.init (this, 0, MButtonKind.Dub2, MPath.bZeroDownDuo2);
	bgameNew.init (this, 0, MButtonKind.Dub1, MPath.bZeroGameNew);
	bgamePrev.init (this, 0, MButtonKind.Dub1, MPath.bZeroGamePrev);
	bgameFresh.init (this, 0, MButtonKind.Dub1, MPath.bZeroGameFresh);
	bgameSaved.init (this, 0, MButtonKind.Dub1, MPath.bZeroGameSaved);
	bgameEmpty.init (this, 0, MButtonKind.Dub1, MPath.bZeroGameEmpty);
	}

}

public class MPages {

public MPageZero pZero = new MPageZero();
public MenuPage pGame = new MenuPage(); // the game itself, the page the menu returns to
public MPageStart pStart = new MPageStart();
public MPageChoose pChoose = new MPageChoose();
public MPageSetup pSetup = new MPageSetup();
public MPageInGame pInGame = new MPageInGame();
public MPageConfirm pConfirm = new MPageConfirm();
public MenuPage[] all; // in PageID order

public void init () {
	// The array order must match PageID, because setup gets its id from the array index cast to
	// PageID; pGame gets this setup only, with no init.
	all = new MenuPage[] { pZero, pGame, pStart, pChoose, pSetup, pInGame, pConfirm };
	// setup runs for every page before any init, so pages, browser and the screen button exist
	// when the buttons are built.
	for (int i = 0; i < all.Length; i++) all[i].setup ((PageID)i, this);

	pZero.init();
	pStart.init();
	pChoose.init();
	pSetup.init();
	pInGame.init();
	pConfirm.init();

	// pZero and pGame get no run delegate.
	pStart.run = pStart.process;
	pChoose.run = pChoose.process;
	pSetup.run = pSetup.process;
	pInGame.run = pInGame.process;
	pConfirm.run = pConfirm.process;

	// pStart gets no Escape button; each of the four others maps Escape to its back button.
	pChoose.bkey = pChoose.bback;
	pSetup.bkey = pSetup.bback;
	pInGame.bkey = pInGame.bback;
	pConfirm.bkey = pConfirm.bback;
	}

// a game slot of pChoose was taken: confirm it
public void actionChooseGame (int bid) {
	pChoose.gameSelect (bid);
	pConfirm.aok = false;
	// Maps each of these three GameShow modes to the matching confirm mode; aok is cleared before
	// the confirm buttons are prepared.
	if (GameShow.mode == GameShow.Mode.Start) pConfirm.mode = MConfirm.Start;
	if (GameShow.mode == GameShow.Mode.Load) pConfirm.mode = MConfirm.Load;
	if (GameShow.mode == GameShow.Mode.Erase) pConfirm.mode = MConfirm.Erase;
	pConfirm.buttonsPrepare (pChoose, bid);
	}

// 1: save (confirm), 2: load (choose a slot)
public void actionOptionsFile (int bid) {
	// A bid other than 1 or 2 does nothing. Save goes through the confirm page with pInGame as the
	// caller, while load only prepares pChoose in Load mode here.
	if (bid == 1) {
		GameShow.set (GameShow.Mode.Save);
		pConfirm.mode = MConfirm.Save;
		pConfirm.aok = false;
		pConfirm.buttonsPrepare (pInGame, bid);
		}
	if (bid == 2) pChoose.prepare (GameShow.Mode.Load);
	}

// 3: leave the game (confirm)
public void actionOptionsLeave (int bid) {
	pConfirm.mode = MConfirm.Leave;
	pConfirm.buttonsPrepare (pInGame, bid);
	}

}
}
