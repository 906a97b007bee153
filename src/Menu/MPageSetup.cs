/*
 * Builds the setup page and reacts to it: init creates the caption, the back and forward buttons
 * and three two-button switch groups for game, sound and graphics, and seeds sound and graphics
 * from GameSetup. process runs while button actions wait. A released switch button writes
 * GameSetup and moves its group to value 1 or 2; back returns to pBack and forward opens pChoose
 * in Start mode. init runs after MenuPage.setup, which adds the screen button first, so
 * adaptButtons numbers these buttons from 1.
 */
using UnityEngine;

using TCar.Save;

namespace TCar.Menu {

public class MPageSetup : MenuPage { // Setup

public MLabel
		lcap = new MLabel();
public MButton
		bback = new MButton(),
		bfore = new MButton(),
		bgameA = new MButton(),
		bgameB = new MButton(),
		bsoundOn = new MButton(),
		bsoundOff = new MButton(),
		bgrafixA = new MButton(),
		bgrafixB = new MButton();
public MGroup
		ggame = new MGroup(),
		gsound = new MGroup(),
		ggrafix = new MGroup();

public void init () {
	lcap.init (this, MPath.lSetupCap);

	addButton (bback.init (this, 2, MButtonKind.Std, MPath.bSetupBack));
	addButton (bfore.init (this, 1, MButtonKind.Std, MPath.bSetupFore));
	addButton (bgameA.init (this, 1, MButtonKind.Std, MPath.bSetupGameA));
	addButton (bgameB.init (this, 1, MButtonKind.Std, MPath.bSetupGameB));
	addButton (bsoundOn.init (this, 1, MButtonKind.Std, MPath.bSetupSoundOn));
	addButton (bsoundOff.init (this, 1, MButtonKind.Std, MPath.bSetupSoundOff));
	addButton (bgrafixA.init (this, 1, MButtonKind.Std, MPath.bSetupGrafixA));
	addButton (bgrafixB.init (this, 1, MButtonKind.Std, MPath.bSetupGrafixB));

	// value 1 is the first switch, 2 the second
	ggame.init (MPath.gSetupGame, "Game", 1, "A", "B", bgameA, bgameB);
	// Value 2 stands for Off, so when GameSetup.Audio is disabled the sound group opens on Off.
	gsound.init (MPath.gSetupSound, "Sound", GameSetup.Audio.disabled ? 2 : 1, "On", "Off", bsoundOn, bsoundOff);
	// With shadow sprites on, the group opens on Faster, value 2; otherwise it opens on Better,
	// value 1.
	ggrafix.init (MPath.gSetupGrafix, "Graphics", GameSetup.Grafix.useShadowSprites ? 2 : 1, "Better", "Faster", bgrafixA, bgrafixB);

	// Gives every listed button its list index and applies the state of each button once.
	adaptButtons();
	}

public void process () {
	// autoActions sets actions back to 0, so this block runs once for each batch of waiting
	// actions.
	if (actions > 0) {
		autoActions();

		// The one-argument callPage does not touch the target's pBack, so the earlier page keeps
		// its own back link.
		if (bback.pressed()) browser.callPage (pBack);
		// forward: on to start a game
		if (bfore.released()) {
			pages.pChoose.prepare (GameShow.Mode.Start);
			// Passing this points pChoose's pBack here, so its back button returns to setup.
			browser.callPage (pages.pChoose, this);
			}

		if (bgameA.released()) ggame.setValue (1); // no script reads a game variant
		if (bgameB.released()) ggame.setValue (2);

		// setSound takes whether audio is disabled, so On passes false and gets value 1, while Off
		// passes true and gets value 2.
		if (bsoundOn.released()) setSound (false);
		if (bsoundOff.released()) setSound (true);

		if (bgrafixA.released()) setGrafix (false);
		if (bgrafixB.released()) setGrafix (true);

		applyChanges();
		}
	}

void setSound (bool disabled) {
	GameSetup.Audio.disabled = disabled;
	gsound.setValue (disabled ? 2 : 1);
	}

// faster: shadow sprites instead of shadows, no ground decoration
void setGrafix (bool faster) {
	// The two graphics flags always take opposite values: faster true turns shadow sprites on,
	// turns ground decoration off and sets value 2.
	GameSetup.Grafix.useShadowSprites = faster;
	GameSetup.Grafix.useGroundDecoration = !faster;
	ggrafix.setValue (faster ? 2 : 1);
	}

}
}
