using UnityEngine;

using TCar.Save;

namespace TCar.Menu {
/// //

public class MPageConfirm : MenuPage { // Confirm

/// <summary>
/// mode picks what a confirm does and where a screen press leads. aok keeps the result of the last
/// confirmed action.
/// </summary>
public MConfirm mode;
public bool aok;

public MLabel 
		lcap = new MLabel(),
		lnote1 = new MLabel(),
		lnote2 = new MLabel();
public MButton 
		bback = new MButton();
public MButton[] 
		bconfirms = new MButton [2];

//

public MPageConfirm() {}

public void init () {
		lcap.init (this, MPath.lConfirmCap);
		lnote1.init (this, MPath.lConfirmNote1);
		lnote2.init (this, MPath.lConfirmNote2);
		addButton (bback.init (this, 1, MButtonKind.Std, MPath.bConfirmBack));
		// setup buttons
		for (int i=0; i<2; i++) {
			bconfirms[i] = new MButton();
			// The button paths get the index appended: "pConfirm/Buttons/confirm0" and "confirm1".
			addButton (bconfirms[i].init (this, 1, MButtonKind.Std, MPath.bConfirmConfirm + i));
			}
		// initial setup
		adaptButtons();
		}

public void process () {
	if (actions > 0) {
		autoActions();
		
		if (bback.pressed()) browser.callPage (pBack);
		
		// The screen press closes the result text ("Press Screen to return"). Save and Load route
		// on aok; the others go back.
		if (bscreen.pressed()) { 
			bsound (2);
			// reset functions that were confirmed differently
			if (mode == MConfirm.Save) leaveToOptions();
			if (mode == MConfirm.Load) leaveToStartGame();
			if (mode == MConfirm.Start) browser.callPage (pBack);
			if (mode == MConfirm.Leave) browser.callPage (pBack);
			if (mode == MConfirm.Erase) { 
				browser.callPage (pBack);
				// The choose page's scrolls are updated after going back, once an erase was shown.
				pages.pChoose.updateScrolls();
				}
			}
		
		// main confirm button
		if (bconfirms[0].released()) confirmAction();
		
		// secondary confirms button
		if (bconfirms[1].released()) leaveToRestartAll();
		}
	
	// Runs every frame, even when actions is 0.
	applyChanges();
	}

//

void confirmAction() {
	// • start a New game
	if (mode == MConfirm.Start) {
		// Start, Load and Erase all use the same GameShow.chosenGameAction call.
		aok = GameShow.chosenGameAction();
		// Start leaves at once; Save, Load and Erase show a result and wait for the screen press.
		leaveToStartGame();
		}
	
	// • save the game
	if (mode == MConfirm.Save) {
		aok = GameBase.saveGameCurrent();
		showActionText();
		}
	
	// • load a game
	if (mode == MConfirm.Load) {
		aok = GameShow.chosenGameAction();
		showActionText();
		}
	
	// • leave the game
	if (mode == MConfirm.Leave) aok = true;
	
	// • delete the game?!
	if (mode == MConfirm.Erase) {
		aok = GameShow.chosenGameAction();
		showActionText();
	}
}

// exits menu (if possible)
void leaveToStartGame() {
	// With aok the leave flag tells the game loop to exit the menu; otherwise the page goes back.
	if (aok) MenuCon.actions.leave = true;
	if (!aok) browser.callPage (pBack);
	}

// returns to the options page (if possible)
void leaveToOptions() {
	if (aok) browser.callPage (pages.pInGame);
	if (!aok) browser.callPage (pBack);
	}

// exits menu and restarts all
void leaveToRestartAll() {
	MenuCon.actions.leave = true;
	GameCon.toggleRestartAll();
	}
	


// confirm actions for MPageChoose
public void buttonsPrepare (MPageChoose page, int bid) {
	// bid indexes page.bgames, and that button's gid indexes GameShow.games.
	MButton bskin = page.bgames[bid];
	GameType type = GameShow.games[bskin.gid].type;
	
	string ltext = string.Empty;
	
	// SETUP
	// • start a New game
	
	// start a game dialog
	if (GameShow.mode == GameShow.Mode.Start) {
		ltext = "Confirm Start";
		// Fresh and Saved games get a "Start: " prefix; other types show the button text as is.
		if (type == GameType.Fresh || type == GameType.Saved) 
			setLayoutA (0, ltext, bskin, "Start: " + bskin.text);
		else setLayoutA (0, ltext, bskin, bskin.text);
		}
	
	// cannot save from dialog
	if (GameShow.mode == GameShow.Mode.Save) {
		// show nothing
		}
	
	// load a game dialog
	if (GameShow.mode == GameShow.Mode.Load) {
		ltext = "Confirm Load";
		// Other game types leave the page as it was last set up.
		if (type == GameType.Fresh || type == GameType.Saved) 
			setLayoutA (0, ltext, bskin, "Load: " + bskin.text);
		}
	
	// delete games dialog
	if (GameShow.mode == GameShow.Mode.Erase) {
		ltext = "Confirm Deletion";
		setLayoutA (0, ltext, bskin, "Delete: " + bskin.text + " ?");
		}
	}

// N.B. well, pInGame doesn't have a starting dialog, does it?
// it only has the options to save / leave OR even cancel (to back to the game)

//
public void buttonsPrepare (MPageInGame page, int bid) {	
	// SETUP
	// • leave current game
	
	// save the game
	if (bid == 1) {
		// The save button takes its skin from pZero's fresh-game button.
		MButton msave = pages.pZero.bgameFresh;
		setLayoutA (0, "Confirm Save", msave, "Save Current Game");
		}
	
	// leave current game
	if (bid == 3) {
		// Leave shows only bconfirms[1], whose release restarts all through leaveToRestartAll.
		setLayoutA (1, "Confirm Leave", null, "~ Leave the Current Game ~");
		}
	}

// show button with options
void setLayoutA (int bi, string ctext, MButton bskin, string btext) {
	// show stuff
	lcap.setText (ctext);
	// Clears note text left from a previous result.
	lnote1.setText (string.Empty);
	lnote2.setText (string.Empty);
	
	bconfirms[bi].setText (btext);
	bconfirms[bi].setSkin (bskin);
	
	// bi must be 0 or 1. The other confirm button is hidden, so only one is ever active.
	bconfirms[bi].tm.gameObject.SetActive (true);
	bconfirms[1-bi].tm.gameObject.SetActive (false);
	}

// show simple information label
void setLayoutB (string ltext, MLabColor lcolor) {
	lnote1.setText (ltext);
	lnote1.setColor (lcolor);
	}

// show main text and note
public void setLayoutC (string ctext, string ltext, MLabColor lcolor) {
	lcap.setText (ctext);
	lnote1.setText (string.Empty);
	// E.g. "Your Game has been saved\nPress Screen to return".
	lnote2.setText (ltext + "\nPress Screen to return");
	lnote2.setColor (lcolor);
	}

// show the result of the confirmed action
public void showActionText() {
	if (mode == MConfirm.Save) {
		if (aok) setLayoutC ("Game Saved", "Your Game has been saved", MLabColor.Alright);
		if (!aok) setLayoutC ("Saving Error", "Your Game was not saved!", MLabColor.Warning);
		}

	if (mode == MConfirm.Load) {
		if (aok) setLayoutC ("Game Loaded", "Your Game has been loaded", MLabColor.Alright);
		if (!aok) setLayoutC ("Loading Error", "Your Game was not loaded!", MLabColor.Warning);
		}

	if (mode == MConfirm.Erase) {
		if (aok) setLayoutC ("Game Deleted", "The Game has been deleted", MLabColor.Alright);
		if (!aok) setLayoutC ("Deletion Error", "The Game was not deleted!", MLabColor.Warning);
		}
	}
} // end class
} // end package
