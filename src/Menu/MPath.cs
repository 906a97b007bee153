/*
 * Holds the hierarchy paths that menu pages pass to Transform.Find on the menu root. The first
 * segment names the page object. bChooseGame and bConfirmConfirm are prefixes that pages extend
 * with an index, giving pChoose/Buttons2/game0 to game5 and pConfirm/Buttons/confirm0 and
 * confirm1.
 */
using UnityEngine;

namespace TCar.Menu {
/// //

public class MPath { // Paths
	
/// <summary>
/// A path that no longer matches the hierarchy only surfaces as a missing-transform error logged
/// during init, so any rename here must be matched in the scene.
/// </summary>
public static string 
		bZeroDownStd = "pZero/Buttons/downStd",
		bZeroDownDuo1 = "pZero/Buttons/downDuo1",
		bZeroDownDuo2 = "pZero/Buttons/downDuo2",
		bZeroGameNew = "pZero/Buttons/gameNew",
		bZeroGamePrev = "pZero/Buttons/gamePrev",
		bZeroGameFresh = "pZero/Buttons/gameFresh",
		bZeroGameSaved = "pZero/Buttons/gameSaved",
		bZeroGameEmpty = "pZero/Buttons/gameEmpty",
		
		// start game page
		bStartStart = "pStart/Buttons/start",
		bStartSetup = "pStart/Buttons/setup",
		bStartOpts = "pStart/Buttons/opts",
		bStartExit = "pStart/Buttons/exit",

		// choose game page
		lChooseCap = "pChoose/Labels/caption",
		bChooseBack = "pChoose/Buttons1/back",
		bChooseHome = "pChoose/Buttons1/home",
		bChooseUpp = "pChoose/Buttons1/upp",
		bChooseDown = "pChoose/Buttons1/down",
		bChooseGame = "pChoose/Buttons2/game",

		// setup page
		lSetupCap = "pSetup/Labels/caption",
		bSetupBack = "pSetup/Buttons1/back",
		bSetupFore = "pSetup/Buttons1/fore",

		gSetupGame = "pSetup/Buttons2/game",
		bSetupGameA = "pSetup/Buttons2/game/gameA",
		bSetupGameB = "pSetup/Buttons2/game/gameB",

		gSetupSound = "pSetup/Buttons2/sound",
		bSetupSoundOn = "pSetup/Buttons2/sound/on",
		bSetupSoundOff = "pSetup/Buttons2/sound/off",

		gSetupGrafix = "pSetup/Buttons2/grafix",
		bSetupGrafixA = "pSetup/Buttons2/grafix/better",
		bSetupGrafixB = "pSetup/Buttons2/grafix/faster",
		
		// ingame page
		lInGameCap = "pInGame/Labels/caption",
		bInGameBack = "pInGame/Buttons/back",
		bInGameCont = "pInGame/Buttons/cont",
		bInGameSave = "pInGame/Buttons/save",
		bInGameLoad = "pInGame/Buttons/load",
		bInGameLeave = "pInGame/Buttons/leave",
		
		// confirm save page
		lConfirmCap = "pConfirm/Labels/caption",
		lConfirmNote1 = "pConfirm/Labels/note1",
		lConfirmNote2 = "pConfirm/Labels/note2",
		bConfirmBack = "pConfirm/Buttons/back",
		bConfirmConfirm = "pConfirm/Buttons/confirm";
}
}
