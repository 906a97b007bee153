/*
 * These tests play scripted input through Game. Each one starts with Game.started(), sends key,
 * wait, hold, tap, drag and press commands through run, and checks two things: the text run
 * returns (dialog lines, notices, sound names) and live state read from static singletons such as
 * the masters, pools, GuiDialogs and Scoring. Every dialog path is built on the prefix D. The
 * helpers atHome and atOwnCar bring a fresh game to an open home bloom or own-car bloom, so the
 * dialog tests can start tapping nodes at once. Inside a test, the order of commands matters
 * because every step acts on the state the previous one left.
 */
using System.Linq;
using TCar;
using UnityEngine;
using Xunit;

namespace TCar.Tests
{
    // Jobs 22-30 (coins, goods, unloading, aiming, dialogs, chat), played through the host example,
    // with the pool and wave rules they rest on.
    public class BonusDialogJobsTests
    {
        /// <summary>
        /// Every dialog path tapped below is this prefix followed by "Blooms/...", "Panels/..." or
        /// "Bubbles/...".
        /// </summary>
        const string D = "GamePage/Dialogs/Boxes/";
        /// <summary>
        /// This is read on each use, so it follows whichever car is the player's at that moment
        /// rather than one fixed when the class loads.
        /// </summary>
        static CarControl myCar => CarMaster.getMyCar().cc;
        static GuiDialogs dialogs => CarsControl.o.guiDia;

        // aims Home 1 and drives up to it
        static readonly string[] nearHome = { "key T", "key E", "wait 30", "hold UpArrow 30", "hold LeftArrow 25", "hold UpArrow 20", "wait 20" };

        // near Home 1, its bloom opened with the dial
        static Game atHome()
        {
            Game g = Game.started();
            g.run(nearHome);
            // The wait of 60 gives the dialog time to open before the callers tap its nodes.
            g.run("tap GamePage/Hud/IconDial", "wait 60");
            return g;
        }

        // the own car (the 7th target) aimed and its dialog opened
        static Game atOwnCar()
        {
            Game g = Game.started();
            // Seven T presses step the aim through the targets to the own car. Job30 shows that
            // the dialog opened this way is the CarBloom, with the sim paused.
            for (int i = 0; i < 7; i++) g.run("key T");
            g.run("wait 10", "tap GamePage/Hud/IconDial", "wait 60");
            return g;
        }

        [Fact]
        public void Job22CoinsPopFromThePoolAndPayWhenTouched()
        {
            Game g = Game.started();
            // The coin pool holds 100 coins in all. Each pop moves a coin from free to used, and
            // each pickup moves it back, which the sums at the start and the end check.
            Bons<CoinControl> coins = CoinMaster.cm.pool.coins;
            g.run("key Alpha1", "wait 15");   // road coins: a Norm wave of 25 at 10 a second
            // done counts the coins popped so far. After only 15 waits the wave is still early in
            // its 25, and the range leaves a coin of slack either side of the expected count.
            Assert.InRange(BonPopper.o.done, 4, 6);
            // No coin has been picked up yet, so every popped coin is still in the used list.
            Assert.Equal(BonPopper.o.done, coins.used.Count);
            Assert.Equal(100 - coins.used.Count, coins.free.Count);
            string seen = g.run("wait 60", "key Alpha2", "wait 60");   // coins around the car: they fall onto it
            // The used count after the second wave is the baseline that the pickup is measured
            // against at the end.
            int used = coins.used.Count;
            // Starting the engine and driving forward takes the car over the coins that fell onto
            // its path.
            seen += g.run("key E", "wait 30", "hold UpArrow 60", "wait 90");
            // Assert.Matches takes a regular expression. Here [235] is one character, 2, 3 or 5,
            // and the " Points" after it forces a single digit: "You collected 3 Points !"
            // matches, but "You collected 13 Points !" does not.
            Assert.Matches("Header: You collected [235] Points !", seen);
            Assert.Contains("sound CoinPick0", seen);
            // Nothing follows the class here, so only the first character after "Prize01: " is
            // checked; "Prize01: 25" would match as well.
            Assert.Matches("Prize01: [235]", seen);
            // A fresh game starts at 1000 points (paying 100 leaves 900 in Job27 and Job17), so
            // more than 1000 shows that the coins paid out.
            Assert.True(Scoring.score.value > 1000);
            // A first spark with a world position other than zero shows that the pickup placed
            // sparks.
            Assert.NotEqual(Vector3.zero, SparkMaster.sm.cloud.sparks[0].wpos);
            Assert.True(coins.used.Count < used);   // collected coins are back in the pool
            Assert.Equal(100, coins.used.Count + coins.free.Count);
        }

        [Fact]
        public void Job23GoodsLoadWithinWeightAndSlotsAndGemsAreCollected()
        {
            Game g = Game.started();
            // The seed is set after Game.started and just before the waves. That is what makes
            // popped[1] a gold stone and the armour come last, as the loop below relies on.
            Random.InitState(3);   // two waves: a diamond, a gold stone, a diamond, a light armour
            g.run("key Alpha3", "wait 60", "key Alpha3", "wait 60");
            GoodControl[] popped = GoodMaster.gm.pool.goods.used.ToArray();
            Assert.Equal(4, popped.Length);
            // Payload becomes the current load plus exactly one gold stone's weight. Example: with
            // curload 40 and a 10 oz stone, payload is 50, so the gold fits and the armour after
            // it finds no room.
            myCar.store.payload = myCar.store.curload + popped[1].item.weightOz;   // room for one more item
            string seen = "";
            foreach (GoodControl gd in popped)
            {
                // Each good in turn is placed on the car, with a run of 10 before the next. The
                // weight check therefore meets the items in pool order.
                gd.transform.position = myCar.transform.position + Vector3.up;   // the car runs into it
                seen += g.run("wait 10");
            }
            Assert.Contains("Notice: You collected Diamond !", seen);
            Assert.Contains("Notice: Gold loaded", seen);
            Assert.Contains("Notice: Armor can't be loaded: no room", seen);
            Assert.Contains("sound CoinPick0", seen);
            Assert.Equal(3, myCar.store.totalAmount());   // two gold stones and the loaded one
            // The load ending exactly at the limit set above shows that the gold stone filled
            // exactly the room made for it.
            Assert.Equal(myCar.store.payload, myCar.store.curload);
        }

        [Fact]
        public void Job24UnloadedItemsPopOutAndLeaveTheStore()
        {
            Game g = atOwnCar();
            // The own car starts a game holding these two stones, which the unload below empties.
            Assert.Equal(2, myCar.store.totalAmount());   // two gold stones
            // Node N1 of the car bloom opens the inventory. Action is tapped twice, each time
            // followed by a wait, and then the cross closes the panel.
            string seen = g.run("tap " + D + "Blooms/BloomCar/Nodes/N1", "wait 120", "tap " + D + "Panels/PanelInventory/Buttons/Action", "wait 10",
                "tap " + D + "Panels/PanelInventory/Buttons/Action", "wait 10", "tap " + D + "Panels/PanelInventory/Buttons/Cross", "wait 60");
            Assert.Contains("Text: Unload", seen);
            Assert.Contains("Footer1: Items to unload: 2", seen);
            Assert.Contains("All GoldStones will be unloaded", seen);
            Assert.Empty(myCar.store.items);
            // Unloaded items come back into the world as goods taken from the goods pool, one per
            // stone, all of gold type.
            GoodControl[] popped = GoodMaster.gm.pool.goods.used.ToArray();
            Assert.Equal(2, popped.Length);
            Assert.All(popped, p => Assert.Equal(GoodType.ItemGold, p.type));
            Assert.Equal(DiaBook.Closed, dialogs.book.state);
        }

        [Fact]
        public void Job25AimByKeyAndByDraggingTheHand()
        {
            Game g = Game.started();
            // One T aims Home 1. The footer and the range line confirm the target.
            string seen = g.run("key T", "wait 10");
            Assert.Contains("Footer1: > Home 1 <", seen);
            Assert.Contains("range: 11.0", seen);
            // Dragging the hand icon onto a target's marker selects that target; g07_car is the
            // bus's marker.
            seen = g.run("drag GamePage/Hud/IconHand GamePage/Aim/Aiming/Choosing/Gismos/g07_car", "wait 10");
            Assert.Contains("Drag & Drop Hand to select a Target", seen);
            Assert.Contains("Select City Bus ?", seen);
            Assert.Contains("Footer1: > City Bus <", seen);
            Assert.Equal("City Bus", ObjectMaster.getMyAimInfo().label);
            // Dropping the hand back on itself keeps the target, while dropping it on the bare
            // screen below clears the target.
            Assert.Contains("sound FxDropDown12", g.run("drag GamePage/Hud/IconHand GamePage/Hud/IconHand", "wait 10"));   // onto keep
            Assert.True(GuiAiming.o.pointer.target.has);
            Assert.Contains("sound FxLockOff10", g.run("drag GamePage/Hud/IconHand screen", "wait 10"));
            Assert.False(GuiAiming.o.pointer.target.has);
            // The hand is held pressed so that the chooser's markers are out when they are
            // inspected.
            g.run("press GamePage/Hud/IconHand 10 0 1");              // markers on screen show their symbols, the others an edge arrow
            // The own car's marker is left out of the check.
            AimGismo[] marks = GuiAiming.o.chooser.gismos.Where(a => !a.ownCar).ToArray();
            // At least one marker must be on screen, so the next check covers the symbol case and
            // not only edge arrows.
            Assert.Contains(marks, a => a.seen);
            // Each marker renders exactly one of its two parts: the symbol when it is seen, the
            // arrow when it is not.
            Assert.All(marks, a => Assert.True(a.sym1R.enabled == a.seen && a.arrowR.enabled != a.seen));
        }

        [Fact]
        public void Job26DrivingNearTheTargetReachesTheDestination()
        {
            Game g = Game.started();
            string seen = g.run(nearHome);
            Assert.Contains("sound BfxGongAShort01", seen);
            Assert.Contains("Header: You have reached your destination !", seen);
            // Reaching the goal turns on the goal marker and the dial's second ring.
            Assert.True(GuiAiming.o.goal.active);
            Assert.True(GuiControl.o.icons.dial.ring2.activeSelf);
            g = Game.started();                                 // re-aimed from Home 1 to Home 2, both far
            // Two T presses with waits between them move the aim from Home 1 to Home 2. The drive
            // then holds UpArrow for 80 rather than 30 before the same turns.
            seen = g.run("key T", "wait 5", "key T", "wait 5", "key E", "wait 30", "hold UpArrow 80", "hold LeftArrow 25", "hold UpArrow 20", "wait 20");
            Assert.Contains("sound BfxGongAShort01", seen);
            Assert.Contains("Header: You have reached your destination !", seen);
        }

        [Fact]
        public void Job27HomeDialogFarAndNearWithProtectAndMaintainPaid()
        {
            Game g = Game.started();
            // From far away, the dial opens the About page and does not pause the sim.
            string seen = g.run("key T", "wait 10", "tap GamePage/Hud/IconDial", "wait 90");   // far: the About panel
            Assert.Contains("L0: A home in the town.", seen);
            Assert.Equal(DiaBookPage.HomeAbout, dialogs.page.state);
            Assert.Equal(Sim.State.isRunning, Sim.state);
            // Tapping the About panel's body closes the whole book.
            g.run("tap " + D + "Panels/PanelAbout/Buttons/Body", "wait 60");
            Assert.Equal(DiaBook.Closed, dialogs.book.state);

            // Skipping the "key T" keeps Home 1 as the target. Pressing T again would step the aim
            // to the next target.
            g.run(nearHome.Skip(1).ToArray());
            // Near the target, the dial instead pauses the game and opens the home bloom.
            seen = g.run("tap GamePage/Hud/IconDial", "wait 60");   // near: pause and the home bloom
            Assert.Contains("Header: Game Paused ::", seen);
            Assert.Equal(DiaBookPage.HomeBloom, dialogs.page.state);
            // N1 opens the Protect panel, and Right steps to the level whose price is 100.
            seen = g.run("tap " + D + "Blooms/BloomHome/Nodes/N1", "wait 90", "tap " + D + "Panels/PanelProtect/Buttons/Right", "wait 30");
            Assert.Contains("Current level:", seen);
            Assert.Contains("Text: Pay 100", seen);
            seen = g.run("tap " + D + "Panels/PanelProtect/Buttons/Action", "wait 30");
            // Paying takes 100 from the 1000 of a fresh game, leaving 900, and raises the aimed
            // home's protect level to 2.
            Assert.Contains("Prize01: -100", seen);
            Assert.Equal(900, Scoring.score.value);
            Assert.Equal(2, HomeMaster.getAimHome().protectLevel);
            // Maintain follows the same path through N2: open it, step Right, then pay with
            // Action.
            seen = g.run("tap " + D + "Panels/PanelProtect/Buttons/Cross", "wait 60", "tap " + D + "Blooms/BloomHome/Nodes/N2", "wait 90",
                "tap " + D + "Panels/PanelMaintain/Buttons/Right", "wait 30", "tap " + D + "Panels/PanelMaintain/Buttons/Action", "wait 30");
            Assert.Contains("L0: Condition:", seen);
            // Maintain costs another 100, so 900 becomes 800.
            Assert.Equal(800, Scoring.score.value);
            // Tapping the bloom's center resumes the game and closes the book.
            seen = g.run("tap " + D + "Panels/PanelMaintain/Buttons/Cross", "wait 60", "tap " + D + "Blooms/BloomHome/Center", "wait 60");
            Assert.Contains("Header: Game Running >>", seen);
            Assert.Equal(DiaBook.Closed, dialogs.book.state);
        }

        [Fact]
        public void Job28ResidentsAndThePersonsAboutAndWishes()
        {
            Game g = atHome();
            HomeControl home = HomeMaster.getAimHome();
            home.persons = home.persons.Append(home.persons[1]).ToArray();   // three residents, two person nodes
            string seen = g.run("tap " + D + "Blooms/BloomHome/Nodes/N3", "wait 60");
            Assert.Contains("t0: Mick", seen);
            Assert.Contains("t1: Smith", seen);
            // Node N1 of the residents bloom picks the first resident listed. That resident
            // becomes the aimed person and opens the person bloom.
            seen = g.run("tap " + D + "Blooms/BloomResids/Nodes/N1", "wait 60");
            Assert.Equal("Mick Driver", PersonMaster.getAimPerson().fullname);
            Assert.Equal(DiaBookPage.PersonBloom, dialogs.page.state);
            // N0 shows the person's About panel. Tapping its body returns to the bloom, and N2
            // then opens the person's things.
            seen = g.run("tap " + D + "Blooms/BloomPerson/Nodes/N0", "wait 90");
            Assert.Contains("L0: Mick Driver lives here.", seen);
            seen = g.run("tap " + D + "Panels/PanelAbout/Buttons/Body", "wait 60", "tap " + D + "Blooms/BloomPerson/Nodes/N2", "wait 90");
            Assert.Contains("L0: Mick's Things", seen);
            Assert.Contains("L1: (2)", seen);
            Assert.Contains("Text: Wish...", seen);
            // The inventory's Action button, labelled Wish, opens the person's missions page.
            seen = g.run("tap " + D + "Panels/PanelInventory/Buttons/Action", "wait 90");
            Assert.Contains("L0: > My Wish <", seen);
            Assert.Contains("L0: FindLamp", seen);
            Assert.Equal(DiaBookPage.PersonMissions, dialogs.page.state);
            // Closing the missions panel goes back to the person bloom, not to a closed book.
            g.run("tap " + D + "Panels/PanelMissions/Buttons/Cross", "wait 60");
            Assert.Equal(DiaBookPage.PersonBloom, dialogs.page.state);
        }

        [Fact]
        public void Job29ChatWithMickDriver()
        {
            Game g = atHome();
            // This follows the same path as Job28 to the first resident's person bloom.
            g.run("tap " + D + "Blooms/BloomHome/Nodes/N3", "wait 60", "tap " + D + "Blooms/BloomResids/Nodes/N1", "wait 60");
            // Every chat page turn goes through the bubble browser's Left, Right and End buttons
            // under this prefix.
            string b = "tap " + D + "Bubbles/Browser/";
            // Node N1 of the person bloom starts the chat. Each page turn is followed by a wait of
            // 150 before its lines are checked.
            string seen = g.run("tap " + D + "Blooms/BloomPerson/Nodes/N1", "wait 150");
            Assert.Contains("L3: should tell you more about me first...", seen);
            Assert.Contains("L4: but wait !...", g.run(b + "Right", "wait 150"));
            // Left turns back a page, to the page whose first line is the greeting.
            Assert.Contains("L0: Hya Buddy, I'm Mick Driver", g.run(b + "Left", "wait 150"));
            seen = g.run(b + "Right", "wait 150", b + "Right", "wait 150", b + "Right", "wait 30");
            Assert.Contains("L1: - Would you like something to drink?", seen);
            Assert.Contains("Text: Sorry I need to go... repair bicycle.", seen);
            // Option B0 answers the question, and its reply comes back within the wait of 30.
            Assert.Contains("l1: Yes.", g.run("tap " + D + "Bubbles/Options/Buttons/B0", "wait 30"));
            seen = g.run(b + "Right", "wait 150", b + "Right", "wait 150");
            Assert.Contains("L0: Cause I have something in the STOVE,", seen);
            Assert.Contains("Text: End", seen);
            // End leaves the chat, returns to the person bloom and turns the chat flow off.
            g.run(b + "End", "wait 90");
            Assert.Equal(DiaBookPage.PersonBloom, dialogs.page.state);
            Assert.Equal(ChatFlow.Disabled, GuiControl.o.GetComponent<GuiChatroom>().flow.state);
        }

        [Fact]
        public void Job30CarDialogOwnBloomAndAnotherCarsStats()
        {
            Game g = atOwnCar();
            Assert.Equal(DiaBookPage.CarBloom, dialogs.page.state);
            Assert.Equal(Sim.State.isPaused, Sim.state);
            // N0 of the own car's bloom opens its Stats panel.
            string seen = g.run("tap " + D + "Blooms/BloomCar/Nodes/N0", "wait 120");
            Assert.Contains("L0: Mini", seen);
            Assert.Contains("L1: 30 of 60", seen);
            seen = g.run("tap " + D + "Panels/PanelStats/Buttons/Cross", "wait 60", "tap " + D + "Blooms/BloomCar/Nodes/N2", "wait 120");
            Assert.Contains("L1: (two)", seen);
            PanelLiner[] titles = dialogs.panelMissions.head.titles;  // "Car Missions" "(two)": the head is as wide as both
            float w0 = 0, w1 = 0, w = 0;
            // Each width is measured from 0 with the same first argument of 1. The head's own
            // measure over both titles must then equal their sum, to 3 decimal places.
            titles[0].updateWidth(1, ref w0);
            titles[1].updateWidth(1, ref w1);
            dialogs.panelMissions.head.updateTitleWidth(1, ref w);
            Assert.Equal(w0 + w1, w, 3);
            Assert.Contains("L0: DeliverGold", seen);
            // Right pages on to the next mission.
            Assert.Contains("L0: FindLamp", g.run("tap " + D + "Panels/PanelMissions/Buttons/Right", "wait 120"));
            // N1 opens the inventory, which lists the two gold stones the own car starts with.
            seen = g.run("tap " + D + "Panels/PanelMissions/Buttons/Cross", "wait 60", "tap " + D + "Blooms/BloomCar/Nodes/N1", "wait 120");
            Assert.Contains("L1:  2 Items", seen);
            g.run("tap " + D + "Panels/PanelInventory/Buttons/Cross", "wait 60", "tap " + D + "Blooms/BloomCar/Center", "wait 60");
            Assert.Equal(DiaBook.Closed, dialogs.book.state);

            // From the own car, one more T moves the aim to the bus. For a car that is not the
            // player's, the dial opens directly on Stats with no bloom.
            seen = g.run("key T", "wait 10", "tap GamePage/Hud/IconDial", "wait 120");   // the bus: its Stats panel only
            Assert.Equal(DiaBookPage.CarStats, dialogs.page.state);
            Assert.Contains("L0: City Bus", seen);
            Assert.Contains("L1: 0 of 200", seen);
            g.run("tap " + D + "Panels/PanelStats/Buttons/Cross", "wait 60");
            Assert.Equal(DiaBook.Closed, dialogs.book.state);
        }

        [Fact]
        public void ClosingTheBookWaitsForAPageStillClosing()
        {
            Game g = atHome();
            // Each tap gets a single frame: the Protect panel opens, its cross is tapped, and the
            // bloom center is tapped while the panel is still closing.
            g.run("tap " + D + "Blooms/BloomHome/Nodes/N1", "wait 1", "tap " + D + "Panels/PanelProtect/Buttons/Cross", "wait 1", "tap " + D + "Blooms/BloomHome/Center");
            // The loop polls one frame at a time, at most 300, until the book reports Closed. The
            // test does not depend on a fixed closing time, and it still ends if the book never
            // closes.
            for (int i = 0; i < 300 && dialogs.book.state != DiaBook.Closed; i++) g.run("wait 1");
            Assert.Equal(DiaBook.Closed, dialogs.book.state);
            // The Protect panel's action is still 0 and the panel is inactive after the fast
            // close.
            Assert.Equal(0, dialogs.panelProtect.action);
            Assert.False(Play.Player.find(D + "Panels/PanelProtect").activeSelf);
        }
    }
}
