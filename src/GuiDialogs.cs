/*
 * Runs a modal dialog "book" made of four bloom menus and seven panels, plus a chat room, over two
 * state machines: the book (Closed, Opening, Open, OpenClose, Closing) and the current page.
 * startDialog resets every widget and picks an entry page from the object type and whether the
 * player is near it or owns it. updateFrame ticks the widgets and advances the book. updateInputs
 * casts pointer presses through the GUI camera and routes them by collider tag to handlers that
 * play a sound and turn the page. init must run first, because the component references stay null
 * until it does.
 */
using System;
using UnityEngine;

namespace TCar
{
	/// <summary>
	/// The deep and flat modes decide how closing restores the simulation and the control mask;
	/// page turns always shut the current widget before starting the next one.
	/// </summary>
	public class GuiDialogs: MonoBehaviour
	{
		/// <summary>
		/// Parent object handed to every bloom and panel in init.
		/// </summary>
		public GameObject gameDialogs;

		/// <summary>
		/// guiCamera turns screen pointer positions into rays; mainCamera is touched only by
		/// setCameraDetail.
		/// </summary>
		public Camera guiCamera;
		public Camera mainCamera;



		


		/// <summary>
		/// One bloom menu per BloomType; each is started by startDialog or startBloom and stopped
		/// by the page turns or the OpenClose branch.
		/// </summary>
		public GuiBloom bloomHome = new GuiBloom();

		public GuiBloom bloomResids = new GuiBloom();
		public GuiBloom bloomPerson = new GuiBloom();
		public GuiBloom bloomCar = new GuiBloom();




		/// <summary>
		/// One panel per PanelType, started through startPanel with the bloom type it was opened
		/// from.
		/// </summary>
		public GuiPanel panelAbout = new GuiPanel();

		public GuiPanel panelProtect = new GuiPanel();
		public GuiPanel panelMaintain = new GuiPanel();

		public GuiPanel panelItems = new GuiPanel();

		public GuiPanel panelStats = new GuiPanel();
		public GuiPanel panelInventory = new GuiPanel();
		public GuiPanel panelMissions = new GuiPanel();

		public GuiPanel panelInfo = new GuiPanel();






		/// <summary>
		/// book is read through state and stateC in updateFrame; page gets this object in setState
		/// and has method() called every frame while the book is open.
		/// </summary>
		public StateMaker<DiaBook> book = new StateMaker<DiaBook>();
		public StateMaker<DiaBookPage> page = new StateMaker<DiaBookPage>();

		/// <summary>
		/// Public copies of the last state passed to setBook and setPage, kept in step by those two
		/// methods.
		/// </summary>
		public DiaBook bookState;
		public DiaBookPage pageState;

		/// <summary>
		/// deep means the dialog paused the simulation and fully masked controls; flat is kept as
		/// its negation by startDialog, but init leaves both false, so the deep/flat branches in
		/// the handlers do nothing until startDialog runs.
		/// </summary>
		public bool deep;
		public bool flat;


		/// <summary>
		/// Fetched from this GameObject in init; supplies changeMask and the icon anchors used by
		/// startBloom and startPanel.
		/// </summary>
		private GuiControl gc;

		private GuiChatroom chatroom;



		/// <summary>
		/// Must run before any other method. It ends with page None and book Closed, so updateFrame
		/// and updateInputs return at once until startDialog opens the book.
		/// </summary>
		public void init ()
		{
			gc = GetComponent<GuiControl>();

			chatroom = GetComponent<GuiChatroom>();


			// Each widget gets this dialog, the shared parent, a resource path and its own type.
			bloomHome.init(this, gameDialogs, "Blooms/BloomHome", BloomType.Home);
			bloomResids.init(this, gameDialogs, "Blooms/BloomResids", BloomType.Resids);
			bloomPerson.init(this, gameDialogs, "Blooms/BloomPerson", BloomType.Person);
			bloomCar.init(this, gameDialogs, "Blooms/BloomCar", BloomType.Car);
		
			panelAbout.init(this, gameDialogs, "Panels/PanelAbout", PanelType.About);

			panelProtect.init(this, gameDialogs, "Panels/PanelProtect", PanelType.Protect);
			panelMaintain.init(this, gameDialogs, "Panels/PanelMaintain", PanelType.Maintain);

			panelStats.init(this, gameDialogs, "Panels/PanelStats", PanelType.Stats);
			panelInventory.init(this, gameDialogs, "Panels/PanelInventory", PanelType.Inventory);
			panelMissions.init(this, gameDialogs, "Panels/PanelMissions", PanelType.Missions);

			panelInfo.init(this, gameDialogs, "Panels/PanelInfo", PanelType.Info);


			deep = false;
			flat = false;

			chatroom.init();


			// Page is reset before the book, which matches the order closeBook uses.
			setPage(DiaBookPage.None);
			setBook(DiaBook.Closed);
		}


		/// <summary>
		/// Only Home and Car open the book. For any other ObjectType, the widgets are reset and the
		/// sound plays, but the book state is left as it was. isNear is read only for homes, and
		/// isMe only for cars.
		/// </summary>
		public void startDialog (ObjectType ot, GameObject go, bool isNear, bool isMe)
		{
			// activate(0) is called on each of the eleven widgets before one of them is started.
			bloomHome.activate(0);
			bloomResids.activate(0);
			bloomPerson.activate(0);
			bloomCar.activate(0);

			panelAbout.activate(0);

			panelProtect.activate(0);
			panelMaintain.activate(0);

			panelStats.activate(0);
			panelInventory.activate(0);
			panelMissions.activate(0);

			panelInfo.activate(0);

			// Starts in flat mode; a branch below switches to deep when the player is at the home
			// or in their own car.
			deep = false;
			flat = !deep;


			Sounds.play(Sound.SwMenuPick1);


			if (ot == ObjectType.Home) {
				if (isNear) {
					deep = true;
					flat = !deep;


					// The pause and the (-1,-1,-1) mask are undone in the Closing branch by
					// triggerStateResume and changeMask(1,1,1), but only while deep is still true.
					Sim.triggerStatePause();
					gc.changeMask(-1, -1, -1);


					// The aimed home is started before its bloom.
					HomeMaster.getAimHome().startup();
					bloomHome.startup(go, ObjectType.Home);


					setBook(DiaBook.Opening);
					setPage(DiaBookPage.HomeBloom);

				} else {
					// A flat dialog changes only the first mask component; the Closing branch
					// undoes it with changeMask(1,0,0).
					gc.changeMask(-1, 0, 0);


					setBook(DiaBook.Opening);
					// Skips the bloom and opens the About panel directly, tagged with
					// BloomType.Home as its origin.
					startPanel(BloomType.Home, PanelType.About, DiaBookPage.HomeAbout);
				}
			}


			// The player's own car opens the deep car bloom; any other car opens the flat Stats
			// panel.
			if (ot == ObjectType.Car) {
				if (isMe) {
					deep = true;
					flat = !deep;


					Sim.triggerStatePause();
					gc.changeMask(-1, -1, -1);


					bloomCar.startup(go, ObjectType.Car);


					setBook(DiaBook.Opening);
					setPage(DiaBookPage.CarBloom);

				} else {
					gc.changeMask(-1, 0, 0);


					setBook(DiaBook.Opening);
					startPanel(BloomType.Car, PanelType.Stats, DiaBookPage.CarStats);
				}
			}
		}




		/// <summary>
		/// Per-frame driver. Order matters: book.updateValues runs before stateC is read,
		/// page.method and every widget tick before the book branches, and the branches run top to
		/// bottom, so one frame can go from Opening to Open.
		/// </summary>
		public void updateFrame ()
		{
			if (book.state == DiaBook.Closed) {
				return;
			}




			book.updateValues();
			page.method();

			bloomHome.updateFrame();
			bloomResids.updateFrame();
			bloomPerson.updateFrame();
			bloomCar.updateFrame();
			
			panelAbout.updateFrame();
			
			panelProtect.updateFrame();
			panelMaintain.updateFrame();
			
			panelStats.updateFrame();
			panelInventory.updateFrame();
			panelMissions.updateFrame();
			
			panelInfo.updateFrame();

			chatroom.updateFrame();




			// BOOK STATE CODE



			// OPENING CODE
			if (book.stateC == DiaBook.Opening) {
				setBook(DiaBook.Open);
			}


			// OPEN CODE
			if (book.stateC == DiaBook.Open) {
			}


			// OPEN-CLOSE CODE
			if (book.stateC == DiaBook.OpenClose) {
				bloomHome.shutdown();
				bloomResids.shutdown();
				bloomPerson.shutdown();
				bloomCar.shutdown();

				panelAbout.shutdown();
				panelProtect.shutdown();
				panelMaintain.shutdown();
				panelStats.shutdown();
				panelInventory.shutdown();
				panelMissions.shutdown();
				panelInfo.shutdown();



				setBook(DiaBook.Closing);
			}


			// CLOSING CODE
			if (book.stateC == DiaBook.Closing) {
				// Closing can last several frames: Closed is set only on a frame where
				// allPagesClosed reports a zero total.
				if (allPagesClosed()) {
					setBook(DiaBook.Closed);


					// Restores what startDialog changed: deep resumes the simulation and the full
					// mask, flat restores only the first mask component.
					if (deep) {
						Sim.triggerStateResume();
						gc.changeMask(1, 1, 1);

					} else {
						gc.changeMask(1, 0, 0);
					}
				}
			}
		}


		/// <summary>
		/// Adds the action value of the eleven widgets that init sets up. For example, if only
		/// panelStats reports 1, the sum is 1 and the book stays in Closing.
		/// </summary>
		private bool allPagesClosed ()
		{
			int actionSum = bloomHome.action + bloomCar.action
				+ panelAbout.action
				+ panelStats.action + panelInfo.action + panelInventory.action
				+ bloomResids.action + bloomPerson.action + panelProtect.action + panelMaintain.action + panelMissions.action;

			return actionSum == 0;
		}




		/// <summary>
		/// The pageXxx methods share names with DiaBookPage values and have empty bodies.
		/// </summary>
		public void pageNone ()
		{
		}


		public void pageHomeBloom ()
		{
		}
		public void pageHomeAbout ()
		{
		}
		public void pageHomeProtect ()
		{
		}
		public void pageHomeMaintain ()
		{
		}


		public void pageResidsBloom ()
		{
		}


		public void pagePersonBloom ()
		{
		}
		public void pagePersonAbout ()
		{
		}
		public void pagePersonTalk ()
		{
		}
		public void pagePersonInventory ()
		{
		}
		public void pagePersonGive ()
		{
		}


		public void pageCarBloom ()
		{
		}



		
		/// <summary>
		/// Routes mouse button 0 when touch support is off, otherwise up to two touches. Each
		/// pointer goes separately through addInputs_onePointer.
		/// </summary>
		public void updateInputs ()
		{
			if (book.state == DiaBook.Closed) {
				return;
			}


			bool useTouch = GameSetup.Controls.touchSupport;

			if (!useTouch) {
				bool mdown = Input.GetMouseButtonDown(0);
				bool mhold = Input.GetMouseButton(0);
				Vector3 spos = Input.mousePosition;

				addInputs_onePointer(mdown, mhold, spos);
			}
		


			if (useTouch) {
				// Three touches are reduced to two; zero touches skip the loop.
				int touchCount = Mathf.Clamp(Input.touchCount, 0, 2);

				for (int i = 0; i < touchCount; i++) {
					Touch touch = Input.touches[i];
				
					// Began counts as a press, and Moved or Stationary as a hold; Ended and
					// Canceled give neither.
					bool tdown = touch.phase == TouchPhase.Began;
					bool thold = touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;
					Vector3 tpos = touch.position;
				
					addInputs_onePointer(tdown, thold, tpos);
				}
			}
		}


		/// <summary>
		/// 1 sets a 400 far clip, 2 sets a 50 far clip, and any other value leaves mainCamera
		/// unchanged.
		/// </summary>
		private void setCameraDetail (int normalReduced)
		{
			if (normalReduced == 1) {
				mainCamera.farClipPlane = 400f;
			}

			if (normalReduced == 2) {
				mainCamera.farClipPlane = 50f;
			}
		}




		/// <summary>
		/// Acts only on a press. The ray from guiCamera reaches at most 2 world units, and the hit
		/// collider's tag chooses the handler. Every tag is tested separately.
		/// </summary>
		private void addInputs_onePointer (bool down, bool hold, Vector3 spos)
		{
			if (down) {
				Ray ray = guiCamera.ScreenPointToRay(spos);
				RaycastHit hitInfo;
				bool hitAnything = Physics.Raycast(ray, out hitInfo, 2f);
				// Read before hitAnything is checked, but used only inside the hit branch.
				Collider hitCollider = hitInfo.collider;


				if (hitAnything) {
					// bi can be null; getButtonType then yields ButtonType.None, which no handler
					// branch matches.
					ButtonInfo bi = hitCollider.gameObject.GetComponent<ButtonInfo>();
					ButtonType bt = getButtonType(bi);


					if (hitCollider.CompareTag("ButtonBoomHome")) {
						onBoomHomeButton(bt);
					}

					// The resids and bubbles handlers get the ButtonInfo itself because they also
					// need its id.
					if (hitCollider.CompareTag("ButtonBoomResids")) {
						onBoomResidsButton(bi);
					}

					if (hitCollider.CompareTag("ButtonBoomPerson")) {
						onBoomPersonButton(bt);
					}

					if (hitCollider.CompareTag("ButtonBoomCar")) {
						onBoomCarButton(bt);
					}


					if (hitCollider.CompareTag("ButtonPaneHomeAbout")) {
						onPanelAboutButton(bt);
					}

					if (hitCollider.CompareTag("ButtonPaneHomeProtect")) {
						onPanelProtectButton(bt);
					}
					if (hitCollider.CompareTag("ButtonPaneHomeMaintain")) {
						onPanelMaintainButton(bt);
					}

					if (hitCollider.CompareTag("ButtonPaneCarStats")) {
						onPanelStatsButton(bt);
					}
					if (hitCollider.CompareTag("ButtonPaneCarInventory")) {
						onPanelInventoryButton(bt);
					}
					if (hitCollider.CompareTag("ButtonPaneCarMissions")) {
						onPanelMissionsButton(bt);
					}

					if (hitCollider.CompareTag("ButtonPaneInfo")) {
						onPanelInfoButton(bt);
					}


					if (hitCollider.CompareTag("ButtonBubbles")) {
						onBubblesButton(bi);
					}
				}
			}
		}




		/// <summary>
		/// All four sound helpers play SwMenuPick2 and differ only in the third argument: a random
		/// 0.9 to 1.1 here, 0.44 to 0.54 for browse, 1 for pick and 1.5 for exit.
		/// </summary>
		private void soundButton ()
		{
			Sounds.play(Sound.SwMenuPick2, 1f, UnityEngine.Random.Range(0.9f, 1.1f));
		}


		private void soundPanelBrowse ()
		{
			Sounds.play(Sound.SwMenuPick2, 1f, UnityEngine.Random.Range(0.44f, 0.54f));
		}


		private void soundPanelPick ()
		{
			Sounds.play(Sound.SwMenuPick2, 1f, 1f);
		}


		private void soundPanelExit ()
		{
			Sounds.play(Sound.SwMenuPick2, 1f, 1.5f);
		}




		/// <summary>
		/// Scene closes the book; About, Protect and Maintain open a panel tagged Home; Residents
		/// swaps to the residents bloom.
		/// </summary>
		private void onBoomHomeButton (ButtonType bt)
		{
			soundButton();


			if (bt == ButtonType.BoomScene) {
				closeBook();
			}


			if (bt == ButtonType.BoomAbout) {
				turnPageBP(bloomHome, PanelType.About, DiaBookPage.HomeAbout);
			}
			if (bt == ButtonType.BoomProtect) {
				turnPageBP(bloomHome, PanelType.Protect, DiaBookPage.HomeProtect);
			}
			if (bt == ButtonType.BoomMaintain) {
				turnPageBP(bloomHome, PanelType.Maintain, DiaBookPage.HomeMaintain);
			}


			if (bt == ButtonType.BoomResidents) {
				turnPageBB(bloomHome, BloomType.Resids, DiaBookPage.ResidsBloom);
			}
		}


		private void onBoomResidsButton (ButtonInfo bi)
		{
			soundButton();


			ButtonType bt = getButtonType(bi);
			// Button ids count from 1, so id 1 selects person index 0.
			int bid = bi.id - 1;


			if (bt == ButtonType.BoomHome) {
				turnPageBB(bloomResids, BloomType.Home, DiaBookPage.HomeBloom);
			}

			if (bt == ButtonType.BoomPerson) {
				// The person is selected before the bloom turn, so it is chosen before the person
				// bloom starts.
				bloomResids.selectPerson(bid);
				turnPageBB(bloomResids, BloomType.Person, DiaBookPage.PersonBloom);
			}
		}


		private void onBoomPersonButton (ButtonType bt)
		{
			soundButton();


			if (bt == ButtonType.BoomResidents) {
				turnPageBB(bloomPerson, BloomType.Resids, DiaBookPage.ResidsBloom);
			}


			if (bt == ButtonType.BoomAbout) {
				turnPageBP(bloomPerson, PanelType.About, DiaBookPage.PersonAbout);
			}


			if (bt == ButtonType.BoomTalk) {
				// The bloom is shut before the chat starts. Wishes also shuts it, and turnPageBP
				// then shuts it a second time before opening the Inventory panel tagged Person.
				bloomPerson.shutdown();
				startChat(DiaBookPage.PersonTalk);
			}

			if (bt == ButtonType.BoomWishes) {
				bloomPerson.shutdown();
				turnPageBP(bloomPerson, PanelType.Inventory, DiaBookPage.PersonInventory);
			}

			if (bt == ButtonType.BoomGive) {
			}
		}


		/// <summary>
		/// Scene closes the book; Stats, Inventory and Missions open the matching panel tagged Car.
		/// </summary>
		private void onBoomCarButton (ButtonType bt)
		{
			soundButton();


			if (bt == ButtonType.BoomScene) {
				closeBook();
			}


			if (bt == ButtonType.BoomStats) {
				turnPageBP(bloomCar, PanelType.Stats, DiaBookPage.CarStats);
			}

			if (bt == ButtonType.BoomInventory) {
				turnPageBP(bloomCar, PanelType.Inventory, DiaBookPage.CarInventory);
			}

			if (bt == ButtonType.BoomMissions) {
				turnPageBP(bloomCar, PanelType.Missions, DiaBookPage.CarMissions);
			}
		}


		/// <summary>
		/// No sound is played up front: Prev plays the browse sound, while Next and Exit leave the
		/// sound choice to onBubblesChatFinished.
		/// </summary>
		private void onBubblesButton (ButtonInfo bi)
		{
			ButtonType bt = (bi == null) ? ButtonType.None : bi.type;


			if (bt == ButtonType.BubbleSpeakerArea) {
			}


			if (bt == ButtonType.BubbleBrowserPrev) {
				soundPanelBrowse();
				chatroom.browsePage(-1);
			}
			if (bt == ButtonType.BubbleBrowserNext) {
				chatroom.browsePage(+1);
				onBubblesChatFinished();
			}


			if (bt == ButtonType.BubbleOptionsAnswer) {
				soundPanelPick();
				// bi is non-null here, because a null bi gives ButtonType.None.
				chatroom.selectOption(bi.id);
				chatroom.browsePage(+1);
			}
			if (bt == ButtonType.BubbleBrowserExit) {
				soundPanelExit();
				chatroom.escapeFromChat();
				onBubblesChatFinished();
			}
		}


		/// <summary>
		/// While the chat flow has not reached ChatEnds, only the browse sound plays and the chat
		/// stays open. Otherwise the exit sound plays, bloomResids is shut down and the person
		/// bloom starts.
		/// </summary>
		private void onBubblesChatFinished ()
		{
			if (chatroom.flow.state != ChatFlow.ChatEnds) {
				soundPanelBrowse();
				return;
			}


			soundPanelExit();

			turnPageBB(bloomResids, BloomType.Person, DiaBookPage.PersonBloom);
		}


		/// <summary>
		/// On HomeAbout, deep mode returns to the home bloom for Back, Prev and Next. Flat mode
		/// closes the book on Back and shows the NotInReach info on Prev or Next. On PersonAbout,
		/// any button returns to the person bloom without a sound.
		/// </summary>
		private void onPanelAboutButton (ButtonType bt)
		{
			GuiPanel panel = panelAbout;
			bool close = (bt == ButtonType.PaneBack);
			bool prev = (bt == ButtonType.PanePrev);
			bool next = (bt == ButtonType.PaneNext);


			if (page.state == DiaBookPage.HomeAbout) {
				if (close) {
					soundPanelExit();
					
					if (deep) {
						turnPagePB(panel, BloomType.Home, DiaBookPage.HomeBloom);
					}
					if (flat) {
						closeBook();
					}
				}

				if (prev || next) {
					soundPanelBrowse();


					if (deep) {
						turnPagePB(panel, BloomType.Home, DiaBookPage.HomeBloom);
					}
					if (flat) {
						// The info type is set before the page turn starts panelInfo.
						panelInfo.setType(InfoType.NotInReach);
						turnPagePP(panel, PanelType.Info, DiaBookPage.CarInfo);
					}
				}
			}


			if (page.state == DiaBookPage.PersonAbout) {
				turnPagePB(panel, BloomType.Person, DiaBookPage.PersonBloom);
			}
		}


		private void onPanelProtectButton (ButtonType bt)
		{
			onPanelPropertyButton(bt, panelProtect);
		}
		private void onPanelMaintainButton (ButtonType bt)
		{
			onPanelPropertyButton(bt, panelMaintain);
		}


		/// <summary>
		/// Shared by Protect and Maintain. Prev and Next move the level selection by one. Action
		/// returns to the home bloom when gotLevel is true; otherwise it calls propertyLevelAccept
		/// and stays on the panel.
		/// </summary>
		private void onPanelPropertyButton (ButtonType bt, GuiPanel panel)
		{
			if (bt == ButtonType.PaneClose) {
				soundPanelExit();

				turnPagePB(panel, BloomType.Home, DiaBookPage.HomeBloom);
			}
			if (bt == ButtonType.PanePrev) {
				soundPanelBrowse();
				panel.propertyLevelSelect(-1);
			}
			if (bt == ButtonType.PaneNext) {
				soundPanelBrowse();
				panel.propertyLevelSelect(+1);
			}
			if (bt == ButtonType.PaneAction) {
				soundPanelPick();

				if (panel.gotLevel()) {
					turnPagePB(panel, BloomType.Home, DiaBookPage.HomeBloom); 
				} else {
					panel.propertyLevelAccept();
				}
			}
		}


		/// <summary>
		/// Same pattern as HomeAbout for the car: deep returns to the car bloom, flat closes the
		/// book or shows the NotInCar info.
		/// </summary>
		private void onPanelStatsButton (ButtonType bt)
		{
			GuiPanel panel = panelStats;


			if (bt == ButtonType.PaneClose) {
				soundPanelExit();


				if (deep) {
					turnPagePB(panel, BloomType.Car, DiaBookPage.CarBloom);
				}
				if (flat) {
					closeBook();
				}
			}

			if (bt == ButtonType.PaneNext || bt == ButtonType.PanePrev) {
				soundPanelBrowse();


				if (deep) {
					turnPagePB(panel, BloomType.Car, DiaBookPage.CarBloom);
				}
				if (flat) {
					panelInfo.setType(InfoType.NotInCar);
					turnPagePP(panel, PanelType.Info, DiaBookPage.CarInfo);
				}
			}
		}


		private void onPanelInventoryButton (ButtonType bt)
		{
			onPanelItemsButton(bt, panelInventory);
		}
		private void onPanelMissionsButton (ButtonType bt)
		{
			onPanelItemsButton(bt, panelMissions);
		}


		/// <summary>
		/// The car branch always reads the player's own car store. Close returns to the car bloom
		/// only when the store has not changed; otherwise it closes the whole book. The action code
		/// comes back through the out parameter: 1 returns to the bloom, 2 focuses a mission and
		/// opens Missions, 3 dumps the focused item and refreshes the numbers. The sound then
		/// follows store.session.sound, where 1 is pick, 2 is exit and anything else is silent.
		/// </summary>
		private void onPanelItemsButton (ButtonType bt, GuiPanel panel)
		{
			int action = 0;

			StoreControl store = null;


			// CAR INVENTORY
			if (panel.bmask.isCar) {
				store = CarMaster.getMyCar().cc.store;

				if (bt == ButtonType.PaneClose) {
					soundPanelExit();


					if (store.notChanged()) {
						turnPagePB(panel, BloomType.Car, DiaBookPage.CarBloom);

					} else {
						closeBook();
					}
				}

				if (bt == ButtonType.PanePrev) {
					soundPanelBrowse();

					panel.itemSelectNext(-1);
				}
				if (bt == ButtonType.PaneNext) {
					soundPanelBrowse();

					panel.itemSelectNext(+1);
				}

				if (bt == ButtonType.PaneAction) {
					panel.itemCarDoAction(out action);

					if (action == 1) {
						turnPagePB(panel, BloomType.Car, DiaBookPage.CarBloom);
					}
					if (action == 2) {
						store.missionTryFocus(panel);

						turnPagePP(panel, PanelType.Missions, DiaBookPage.CarMissions);
					}
					if (action == 3) {
						store.itemDump(store.itemGetFocused());
						panel.itemCarUpdateNumbers();
					}


					if (store.session.sound == 1) {
						soundPanelPick();
					}
					if (store.session.sound == 2) {
						soundPanelExit();
					}
				}
			}


			// PERSON INVENTORY
			if (panel.bmask.isPerson) {
				store = PersonMaster.getAimPerson().store;

				if (bt == ButtonType.PaneClose) {
					turnPagePB(panel, BloomType.Person, DiaBookPage.PersonBloom);
				}

				if (bt == ButtonType.PanePrev) {
					panel.itemSelectNext(-1);
				}
				if (bt == ButtonType.PaneNext) {
					panel.itemSelectNext(+1);
				}

				if (bt == ButtonType.PaneAction) {
					panel.itemPersonDoAction(out action);

					if (action == 1) {
						turnPagePB(panel, BloomType.Person, DiaBookPage.PersonBloom);
					}
					if (action == 2) {
						store.missionTryFocus(panel);

						turnPagePP(panel, PanelType.Missions, DiaBookPage.PersonMissions);
					}
				}
			}
		}


		/// <summary>
		/// Close and Ok both close the book with the exit sound; Yes and No do nothing.
		/// </summary>
		private void onPanelInfoButton (ButtonType bt)
		{
			if (bt == ButtonType.PaneClose) {
				soundPanelExit();

				closeBook();
			}


			if (bt == ButtonType.PaneYes) {
			}
			if (bt == ButtonType.PaneNo) {
			}


			if (bt == ButtonType.PaneOk) {
				soundPanelExit();

				closeBook();
			}
		}




		/// <summary>
		/// Only changes state; the widgets are shut down in the OpenClose branch of the next
		/// updateFrame.
		/// </summary>
		private void closeBook ()
		{
			setPage(DiaBookPage.None);
			setBook(DiaBook.OpenClose);
		}


		private ButtonType getButtonType (ButtonInfo bi)
		{
			return (bi != null) ? bi.type : ButtonType.None;
		}




		/// <summary>
		/// Each turnPage variant shuts the current widget and then starts the next one. turnPageBP
		/// passes the bloom's own type as the new panel's origin.
		/// </summary>
		private void turnPageBP (GuiBloom bloom1, PanelType ptype2, DiaBookPage bpage2)
		{
			bloom1.shutdown();

			startPanel(bloom1.type, ptype2, bpage2);
		}
		private void turnPageBB (GuiBloom bloom1, BloomType btype2, DiaBookPage bpage2)
		{
			bloom1.shutdown();

			startBloom(btype2, bpage2);
		}
		private void turnPagePB (GuiPanel panel1, BloomType btype2, DiaBookPage bpage2)
		{
			panel1.shutdown();

			startBloom(btype2, bpage2);
		}
		private void turnPagePP (GuiPanel panel1, PanelType ptype2, DiaBookPage bpage2)
		{
			panel1.shutdown();

			// The origin is carried over, so Missions opened from a Car-tagged Inventory panel is
			// also tagged Car.
			startPanel(panel1.btype, ptype2, bpage2);
		}




		/// <summary>
		/// Blooms are anchored at the dial icon. Resids and Person start with ObjectType.Home; a
		/// BloomType with no branch here leaves the page unchanged.
		/// </summary>
		private void startBloom (BloomType bt, DiaBookPage bp)
		{
			GameObject dialGo = gc.icons.dial.go;


			if (bt == BloomType.Home) {
				bloomHome.startup(dialGo, ObjectType.Home);
				setPage(bp);
			}


			if (bt == BloomType.Resids) {
				bloomResids.startup(dialGo, ObjectType.Home);
				setPage(bp);
			}


			if (bt == BloomType.Person) {
				bloomPerson.startup(dialGo, ObjectType.Home);
				setPage(bp);
			}


			if (bt == BloomType.Car) {
				bloomCar.startup(dialGo, ObjectType.Car);
				setPage(bp);
			}
		}


		/// <summary>
		/// Panels are anchored at the center icon; the page is set only when pt matches one of the
		/// seven branches.
		/// </summary>
		private void startPanel (BloomType bt, PanelType pt, DiaBookPage bp)
		{
			GameObject centGo = gc.icons.center.go;


			if (pt == PanelType.About) {
				panelAbout.startup(centGo, bt);
				setPage(bp);
			}


			if (pt == PanelType.Protect) {
				panelProtect.startup(centGo, bt);
				setPage(bp);
			}
			if (pt == PanelType.Maintain) {
				panelMaintain.startup(centGo, bt);
				setPage(bp);
			}


			if (pt == PanelType.Stats) {
				panelStats.startup(centGo, bt);
				setPage(bp);
			}
			if (pt == PanelType.Inventory) {
				panelInventory.startup(centGo, bt);
				setPage(bp);
			}
			if (pt == PanelType.Missions) {
				panelMissions.startup(centGo, bt);
				setPage(bp);
			}


			if (pt == PanelType.Info) {
				panelInfo.startup(centGo, bt);
				setPage(bp);
			}
		}


		/// <summary>
		/// The page is set before the chat room starts.
		/// </summary>
		private void startChat (DiaBookPage bp)
		{
			setPage(bp);


			chatroom.startChat();
		}




		/// <summary>
		/// Passes this dialog to page.setState and mirrors the new page into pageState.
		/// </summary>
		private void setPage (DiaBookPage bp)
		{
			page.setState(bp, this);

			pageState = bp;
		}
		private void setBook (DiaBook db)
		{
			book.setState(db);

			bookState = db;
		}
	}
}
