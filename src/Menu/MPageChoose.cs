using UnityEngine;

using TCar.Save;

namespace TCar.Menu {
/// //

public class MPageChoose : MenuPage { // Choose

public MLabel 
		lcap = new MLabel();
public MButton 
		bback = new MButton(),
		bhome = new MButton(),
		bupp = new MButton(),
		bdown = new MButton();
public MButton[] 
		bgames = new MButton[6];

//

public MPageChoose() {}

public void init () {
	lcap.init (this, MPath.lChooseCap);
	
	// screen layout
	addButton (bback.init (this, 2, MButtonKind.Std, MPath.bChooseBack));
	addButton (bhome.init (this, 1, MButtonKind.Std, MPath.bChooseHome));
	addButton (bupp.init (this, 0, MButtonKind.Std, MPath.bChooseUpp));
	addButton (bdown.init (this, 0, MButtonKind.Std, MPath.bChooseDown));
	// setup:
	for (int i=0; i<bgames.Length; i++) {
		bgames[i] = new MButton();
		// The scene needs game buttons with the suffixes 0 to 5.
		addButton (bgames[i].init (this, 1, MButtonKind.Dub1, MPath.bChooseGame + i));
		}
	
	// initial setup
	adaptButtons();
	}

public void process () {
	if (actions > 0) {
		autoActions();
		
		if (bback.pressed()) browser.callPage (pBack);
		if (bhome.pressed()) browser.callPage (pages.pStart);
		
		for (int i=0; i<bgames.Length; i++) {
			// A game is chosen on release, not on press.
			if (bgames[i].released()) {
				pages.actionChooseGame (i);
				browser.callPage (pages.pConfirm, this);
				}
			}
		
		// scroll presses
		if (bupp.pressed()) bsound (3);
		if (bdown.pressed()) bsound (3);
		
		// A released scroll makes one smooth step. While held, the block below rolls every frame.
		if (bupp.released()) buttonsRoll (-1f, 1);
		if (bdown.released()) buttonsRoll (1f, 1);
		}
	
	// animation
	if (states > 0) {
		if (bupp.states.down) buttonsRoll (-1f, 0);
		if (bdown.states.down) buttonsRoll (1f, 0);
		}
	
	// ~ ~ ~
	buttonsReorganize();
	buttonsMovePointer();
	applyChanges();
	}

public void gameSelect (int bid) {
	GameShow.chooseGame (bgames[bid].gid);
	}

/// <summary>
/// The mode must be set and the list reloaded before buttons are filled from it.
/// </summary>
public void prepare (GameShow.Mode mode) {
	GameShow.set(mode);
	GameShow.reload();
	
	buttonsPrepare();
	buttonsReorganize();
	
	applyChanges();
	}

public void buttonsPrepare() {
	updateScrolls();

	if (GameShow.mode == GameShow.Mode.Start) lcap.setText ("Start Game");
	if (GameShow.mode == GameShow.Mode.Save) lcap.setText ("Save Game");
	if (GameShow.mode == GameShow.Mode.Load) lcap.setText ("Load Game");
	if (GameShow.mode == GameShow.Mode.Erase) lcap.setText ("Delete Games");
	}

public void updateScrolls() {
	// More than five games need the scroll buttons.
	bool show = GameShow.games.Count > 5;
	
	// show/hide scrolls
	bupp.tm.gameObject.SetActive (show);
	bdown.tm.gameObject.SetActive (show);
	}

public void buttonsRoll (float direction, int smooth) {
	GameShow.browser.navigate (direction, smooth);
	}

public void buttonsMovePointer() {
	GameShow.browser.move();
	}

// Game buttons have a Max and a Min position.
// They also have dynamics in X, Y and Alpha
// They have a Index and the Game has Index
// They can show or not show the Game
// The game order should not appear to change

// The problem is that we have 6 buttons with a Min->Max range
// But the games may be much more
// So we have a Roller that we roll over multiple values! Yeah
// Non-integer positions mean a button pair
// The buttons are reorganized pairwise, covering the Roller steps
// Basically, all buttons always Roll

public void buttonsReorganize() {

	// prepare game data
	int bi = 0, gi = GameShow.browser.getPosition(),
		gcount = GameShow.games.Count,
		bcount = bgames.Length;
	
	// With six or more games, posi is 5 and offs is 4.
	int posi = Mathf.Min (gcount, bcount-1);
	
	// states
	bool emode = GameShow.mode == GameShow.Mode.Erase;
	float alpha = 1f;
	
	// space and max offset
	float space = 1.4f;
	float offs = Mathf.Clamp (posi-1, 0, 1000);
	
	// initial y pos calculations...
	float roll = GameShow.browser.now % 1f;
	// With offs 4 and roll 0, the first y is 2.4. At roll 0.5 it is 3.1.
	float y = (offs * space * 0.5f) + (roll * space) - 0.4f;
	
	// ~ ~ ~
	
	while (bi < bcount) {
		if (gi < gcount) {
			
			// dynamics
			alpha = 1f;
			// Full alpha within 2.8 of -0.4, fading out over the next unit. At y 3.1, alpha is
			// 0.3. The sixth button sits at -4.6 with alpha 0, so it shows only while rolling.
			alpha -= Mathf.Clamp01 (Mathf.Abs (y + 0.4f)-2.8f);
			
			// set button
			bonGameSet (bi, gi, y, alpha, emode);
			y -= space;
			}
		else bonGameSet (bi, false);
	
		bi++; gi++;
		}
	}
// show the game in the button
// position it as it has been defined
private void bonGameSet (int bid, int gid, float y, float alpha, bool emode) {
	// The caller only passes gid below the game count.
	if (GameShow.games.Count > 0) {
		GameInfo ginfo = GameShow.games[gid];
		MButton bnow = bgames[bid];
		
		// set button
		if (ginfo.prev) { 
			bnow.setSkinText (pages.pZero.bgamePrev, ginfo.bonText);
			}
		else {
			if (ginfo.type == GameType.New) 
				bnow.setSkinText (pages.pZero.bgameNew, ginfo.bonText);
			if (ginfo.type == GameType.Fresh) 
				bnow.setSkinText (pages.pZero.bgameFresh, ginfo.bonText);
			if (ginfo.type == GameType.Saved) 
				bnow.setSkinText (pages.pZero.bgameSaved, ginfo.bonText);
			if (ginfo.type == GameType.Empty) 
				bnow.setSkinText (pages.pZero.bgameEmpty, ginfo.bonText);
			}
		
		// remember selection
		bnow.gid = gid;
		// set additional button values
		bnow.setAlpha (alpha);
		bnow.setPosition (0f, y);
		bnow.setIconBlend (emode);
		
		// show and enalbe button
		bnow.tm.gameObject.SetActive (true);
		}
	}

// Show or hide the button
private void bonGameSet (int bid, bool show) {
	// show and enalbe button
	bgames[bid].tm.gameObject.SetActive (show);
	}

} // end class
} // end package
