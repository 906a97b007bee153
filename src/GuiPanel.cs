/*
 * Drives one dialog panel that shows a home, person or car in one of several layouts (About,
 * Protect, Maintain, Stats, Inventory, Missions, Info). init must run first: it finds the panel's
 * root transform, computes the panel-type mask, builds the head, body, area and buttons from it,
 * and leaves the panel hidden in the Disabled state. startup then computes the bloom-type mask,
 * picks the aimed home, person and car controllers and the store browser, and enters the Start
 * state. From then on updateFrame runs one flow step per frame through Start, Inflating, Inflated,
 * Texting, Ready, Closing and back to Disabled, and animatePanel advances the alpha, size, typing
 * and item-roll tweens while the panel is active. shutdown only raises fadeOut, which the Ready
 * state consumes to fade the panel out, and the public item and property methods change the browse
 * focus or home levels and then reload text and layout.
 */
using System;
using UnityEngine;

namespace TCar
{
	[Serializable]
	public class GuiPanel
	{
		// structure parts
		public PanelHead	head;
		/// <summary>
		/// body keeps the panel size: computeSize writes the target width and height into it,
		/// flowStart tweens from its minimum size toward that target, and animatePanel overwrites
		/// it with the tween values each frame while resizing.
		/// </summary>
		public PanelBody	body;
		public PanelArea	area;

		// buttons
		public PanelButton	butSymbol;
		public PanelButton	butLiner;
		public PanelButton	butBody;
		/// <summary>
		/// butLeft, butRight and butAction are created only for Protect, Maintain, Inventory,
		/// Missions and Info panels, and butCross only for Protect, Maintain, Stats, Inventory,
		/// Missions and Info panels; on other panel types they stay null.
		/// </summary>
		public PanelButton	butLeft;
		public PanelButton	butAction;
		public PanelButton	butRight;
		public PanelButton	butCross;
		
		// behaviour
		public int			action;
		public BloomType	btype;
		public PanelType	ptype;
		/// <summary>
		/// Set by setType and read only by loadPanelTextInfo to choose the notification title and
		/// lines.
		/// </summary>
		InfoType			itype;

		/// <summary>
		/// Raised by shutdown and consumed by flowReady; startup clears it so a request left over
		/// from an earlier run does not close the new panel.
		/// </summary>
		public bSemaphore	fadeOut			= new bSemaphore();
		/// <summary>
		/// setFlow hands this machine the new state together with this panel, and updateFrame calls
		/// flow.method() once per frame to run the current state's step.
		/// </summary>
		public StateMaker<PanelFlow>	flow		= new StateMaker<PanelFlow>();
		/// <summary>
		/// Holds the alpha, width, height and iroll tweens; animatePanel only advances the ones
		/// whose on flag is set.
		/// </summary>
		public PanelTweens	tween			= new PanelTweens();

		// bloom and panel states
		public BloomMask	bmask = new BloomMask();
		/// <summary>
		/// Boolean flags precomputed from ptype, so that layout and loading code can branch on
		/// groups such as Protect-or-Maintain without repeating the comparisons.
		/// </summary>
		public PanelMask	pmask = new PanelMask();

		// internals
		HomeControl hcon;
		/// <summary>
		/// hcon, pcon and ccon are fetched anew from the masters' aimed objects on each startup.
		/// </summary>
		PersonControl pcon;
		CarControl ccon;

		/// <summary>
		/// Found by name under the game dialogs object in init; activate shows or hides its
		/// GameObject.
		/// </summary>
		Transform			root;
		/// <summary>
		/// The car's or the person's store, chosen in prepareComponents from the bloom type.
		/// </summary>
		StoreControl		store;
		/// <summary>
		/// Either the store's item browser or its mission browser; its focusID, nextID, count,
		/// capacity and slots drive all item browsing.
		/// </summary>
		StoreBrowse			sbrowse;
		
	#region PanelStartup
		/// <summary>
		/// Requires init to have run, because prepareComponents branches on pmask and writes into
		/// head. action is reset to 0 so animatePanel stays idle until flowStart activates the
		/// panel.
		/// </summary>
		public void startup(GameObject go, BloomType bt)
		{
			// reset component values
			action = 0;

			// prepare practical stuff
			loadBloomTypeMask(bt);
			// Must follow loadBloomTypeMask, because every branch in prepareComponents tests
			// bmask.
			prepareComponents();

			// start up flow
			fadeOut.clear();
			setFlow(PanelFlow.Start);
		}
		
	#region BloomControls
		// types
		public void setType(InfoType itype)
		{
			this.itype = itype;
			// Only the NotInCar and NotInReach info types change the buttons, leaving only the
			// action button visible; any other type keeps the current button visibility but is
			// still stored for the text loader.
			bool bInfo = itype == InfoType.NotInCar  | itype == InfoType.NotInReach;
			if(bInfo)
			{
				setButtonMask(0,  1,  0);
			}
		}
		
		/// <summary>
		/// Any value above zero shows the matching button and zero or less hides it; the buttons
		/// must exist, so this only fits panel types that created them.
		/// </summary>
		void setButtonMask(int left, int action, int right)
		{
			butLeft.go.SetActive(left   > 0);
			butAction.go.SetActive(action > 0);
			butRight.go.SetActive(right > 0);
		}
	#endregion
	
		/// <summary>
		/// Configures the head symbol and the store browser for the current bloom and panel type.
		/// Home About/Protect/Maintain panels show the home sprite on both symbol renderers with a
		/// grey back layer, car panels open a store session and pick inventory or missions, and
		/// person panels do the same from the person's store. The Info branch sets nothing.
		/// </summary>
		void prepareComponents()
		{
			// home
			hcon = HomeMaster.getAimHome();
			pcon = PersonMaster.getAimPerson();
			ccon = CarMaster.getAimCar();
			
			if(bmask.isHome && pmask.isAboutProtectMaintain)
			{
				head.symbol.ren0.sprite = hcon.homeSprite;
				head.symbol.ren1.sprite = hcon.homeSprite;

				head.symbol.setScale(1.2f, 1.2f);
				head.symbol.color0 = new Color(0.5f, 0.5f, 0.5f, 1);
				head.symbol.ren0.color = head.symbol.color0;
			}
			
			// car
			if(bmask.isCar)
			{
				// A store session is started on every startup of a car panel, before the browser
				// is chosen from the store.
				store = ccon.store;			// store session ref. -> not nice, but enough for now
				store.startSession();		// session startubg in store control
				
				if(pmask.isStats)
				{
					head.symbol.ren1.color = ccon.screenColors[0];
				}

				if(pmask.isInventory)
				{
					sbrowse = store.ibrowse;
					// slots true makes itemGetNextID browse over the full capacity, including
					// empty slots, while the mission browsers below use slots false and browse
					// only over existing entries.
					sbrowse.slots = true;
					head.symbol.ren1.sprite = IconMaster.getSpriteOf(IconType.IconCarInventory);
				}
				
				if(pmask.isMissions)
				{
					sbrowse = store.mbrowse;
					sbrowse.slots = false;
					head.symbol.ren1.sprite = IconMaster.getSpriteOf(IconType.IconCarMissions);
				}
			}
			
			// person
			if(bmask.isPerson)
			{
				store = pcon.store;
				
				if(pmask.isAbout)
				{
					head.symbol.ren0.sprite = pcon.faceSprite;
					head.symbol.ren1.sprite = pcon.faceSprite;

					// The negative x scale mirrors the face sprite horizontally.
					head.symbol.setScale(-1.28f, 1.12f);	// fine-tuned to sprite
					head.symbol.color0 = new Color(0, 0, 0, 1);
					head.symbol.ren0.color = head.symbol.color0;
				}
				
				if(pmask.isInventory)
				{
					sbrowse = store.ibrowse;
					sbrowse.slots = true;
					head.symbol.ren1.sprite = IconMaster.getSpriteOf(IconType.IconPersonWishes);
				}
				
				if(pmask.isMissions)
				{
					sbrowse = store.mbrowse;
					sbrowse.slots = false;
					head.symbol.ren1.sprite = IconMaster.getSpriteOf(IconType.IconPersonWishCandle);
				}
			}

			// info
			if(bmask.isAny && pmask.isInfo)
			{
			}
		}
		
	#endregion
	
	#region PanelUpdate
		/// <summary>
		/// Does not hide the panel at once; the raised fadeOut is only acted on in flowReady, which
		/// starts the fade and moves on to Closing.
		/// </summary>
		public void shutdown()
		{
			fadeOut.set();
		}
		
		public void updateFrame()
		{
			// The flow step runs before the animation, so a state change made here, such as the
			// new tweens set by flowStart, is animated in the same frame.
			flow.method();
			if(action>0)
			{
				animatePanel();
			}
		}
		
	#region FlowCycle
		public void flowDisabled()
		{
		}
		
		/// <summary>
		/// Text is loaded before computeSize because the target size depends on the text widths and
		/// line count. Width and alpha tween at once, height is set up but left off until width
		/// arrives, titles and captions are hidden, and typing is reset to zero.
		/// </summary>
		public void flowStart()
		{
			activate(1);
			loadPanelText();
			computeSize();

			// The alpha tween runs from 0 to 1 with 2 as its third argument; the width tween uses
			// 20 and the iroll tween 0 with on false.
			tween.alpha.set(0f, 1f, 2f, true);
			tween.width.set(body.wmin, body.width, 20f, true);
			tween.height.set(body.hmin, body.height, 20f, false);
			tween.iroll.set(0f, 1, 0f, false);
			head.showTitleText(0);
			body.showCaption(0);
			body.setTyping(0f, 0f, 0f, false);
			body.showTexts(1);
			// activate(1) has already set action, so animatePanel drives these tweens from the
			// next updateFrame onward.
			setFlow(PanelFlow.Inflating);
		}

		/// <summary>
		/// Inflates in two phases: width first, then height switched on once width is reached, and
		/// the state advances once height is reached.
		/// </summary>
		public void flowInflating()
		{
			if(tween.width.reached()) 
			{
				tween.height.on = true;
			}
			
			if(tween.height.reached())
			{
				setFlow(PanelFlow.Inflated);
			}
		}
	
		/// <summary>
		/// Also the entry point used by reloadPanel. It stops the size tweens so animatePanel no
		/// longer resizes, shows titles and captions fully, and restarts typing from 0 toward 1.
		/// </summary>
		public void flowInflated()
		{
			activate(2);
			
			tween.width.on = false;
			tween.height.on = false;
			head.showTitleText(2);
			body.showCaption(2);
			body.setTyping(0f, 1, 2f, true);
			setFlow(PanelFlow.Texting);
		}
		
		/// <summary>
		/// Waits until the body reports that typing has finished.
		/// </summary>
		public void flowTexting()
		{
			if(!body.isTyping())
			{
				setFlow(PanelFlow.Ready);
			}
		}
		
		/// <summary>
		/// Finishes a running item roll, and when fadeOut is raised it starts the alpha tween from
		/// 1 down to 0 and moves to Closing.
		/// </summary>
		public void flowReady()
		{
			if(tween.iroll.on) itemsUpdateRoll();
			
			// use() consumes the raised fadeOut, so one shutdown call starts a single fade.
			if(fadeOut.use())
			{
				tween.alpha.set(1f,  0, 2f, true);
				setFlow(PanelFlow.Closing);
			}
		}

		/// <summary>
		/// Once the fade is complete, activate(0) hides the root and sets action to 0, which stops
		/// animatePanel until the next startup.
		/// </summary>
		public void flowClosing()
		{
			if(tween.alpha.reached())
			{
				activate(0);
				setFlow(PanelFlow.Disabled);
			}
		}
		
	#endregion

	#region PanelFuncs
		/// <summary>
		/// Advances each active tween by the frame time and pushes its result into the view: alpha
		/// into every element, size into the body followed by a full layout pass, typing into the
		/// body texts, and iroll into the item icons.
		/// </summary>
		public void animatePanel()
		{
			// The same frame delta is used for every tween.
			float dt = Timing.dtime;

			if(tween.alpha.on)
			{
				tween.alpha.move(dt);
				setAlphas(tween.alpha.value);
			}
			if(tween.width.on)
			{
				tween.width.move(dt);
			}
			if(tween.height.on)
			{
				tween.height.move(dt);
			}
			// The size is applied if either tween is on and uses both current values, so while
			// height is still off its current value is applied unchanged.
			if(tween.width.on | tween.height.on)
			{
				body.setSize(tween.width.value, tween.height.value);
				applyLayout();
			}
			// Texts are shown again in mode 1 every frame while typing runs.
			if(body.isTyping())
			{
				body.moveTyping(dt);
				body.showTexts(1);
			}
			
			// While iroll runs, the item icons slide each frame; flowReady commits the new focus
			// once the roll completes.
			if(tween.iroll.on)
			{
				tween.iroll.move(dt);
				itemsUpdateIcons();
			}
		}
		
		
		// store control functions - browsing store items!!
		public void itemSelectNext(int delta)
		{
			// Trace with capacity 5, focusID 2 and nextID 2, delta +1: the next ID from 2 is 3,
			// not 2, so nothing holds; focus stays 2, nextID becomes 3, and iroll runs 0 to -1 so
			// the icons slide left until itemsUpdateRoll commits focus 3. At the edge, with
			// focusID 4, nextID 4 and delta +1, the clamp returns 4 again, so hold is true, no
			// roll starts and only the numbers and icons refresh.
			bool holdOnEvenAfterwards = sbrowse.nextID == itemGetNextID(sbrowse.nextID, delta);
			
			if(!holdOnEvenAfterwards)
			{
				sbrowse.focusID = sbrowse.nextID;
			}
			
			sbrowse.nextID	= itemGetNextID(sbrowse.focusID, delta);
			
			if(sbrowse.nextID != sbrowse.focusID && !holdOnEvenAfterwards)
			{
				if(delta < 0)
				{
					tween.iroll.set(0f,  1,  4f, true);
				}
				if(delta > 0)
				{
					tween.iroll.set(0f, -1,  4f, true);
				}
			}
			
			itemsUpdateNums();
			itemsUpdateIcons();
			adaptNums();
		}

		int itemGetNextID(int inow, int idelta)
		{
			// Slot browsers clamp over capacity and list browsers over count; with capacity 5 and
			// a request of 2 + 4 the result is clamped to 4.
			int count = sbrowse.slots ? sbrowse.capacity : sbrowse.count;
			return Mathf.Clamp(inow + idelta, 0,  count-1);
		}
		
		
		// store control functions - getting/putting into store!!
		public void itemCarDoAction(out int reaction)
		{
			// Reports a reaction code through the out parameter: 3 for inventory panels and 0
			// otherwise; the store is not touched.
			reaction	= 0;
			
			if(pmask.isInventory)
			{
				reaction	= 2;
				reaction	= 3;
			}
			
			if(pmask.isMissions) {}
		}
		
		/// <summary>
		/// Reports 1 when the focused item is owned, 2 when it is wished and 0 otherwise, including
		/// on mission panels, and logs the result as a warning.
		/// </summary>
		public void itemPersonDoAction(out int reaction)
		{
			reaction	= 0;
			
			if(pmask.isInventory)
			{
				StoreItem item	= store.itemGetFocused();
				if(item.concern == ItemConcern.Owned)
				{
					reaction	= 1;
				}
				if(item.concern == ItemConcern.Wished)
				{
					reaction	= 2;
				}
			}
			
			if(pmask.isMissions) {}
			
			Debug.LogWarning("itemPersonDoSomething() reaction = " + reaction);
		}

		/// <summary>
		/// Refreshes the focused item's text and numbers after the car inventory changes;
		/// showTexts(2) and adaptNums show them fully instead of typing them in.
		/// </summary>
		public void itemCarUpdateNumbers()
		{
			if(pmask.isInventory)
			{
				itemsUpdateText();
				itemsUpdateNums();
				body.showTexts(2);
				adaptNums();
			}
		}

		
		// property control functions
		public void propertyLevelSelect(int direction)
		{
			// The hcon check only logs; the calls below run whether or not hcon is set.
			hconCheck();	// debug
			if(pmask.isProtectMaintain)
			{
				bool changed = false;

				if(pmask.isProtect)
				{
					changed = hcon.protect.selectLevel(direction);
				}
				
				if(pmask.isMaintain)
				{
					changed = hcon.maintain.selectLevel(direction);
				}
				
				if(changed)
				{
					reloadPanel();
				}
			}
		}
		
		/// <summary>
		/// Charges or refunds the difference, applies the selected level and reloads the panel.
		/// </summary>
		public void propertyLevelAccept()
		{
			hconCheck();
			// The prize is spawned before applyLevel, so it reads the pay amount of the selection
			// that is still pending.
			scoringSpawnPrize();
			
			if(pmask.isProtect)
			{
				hcon.protect.applyLevel();
			}
			
			if(pmask.isMaintain)
			{
				hcon.maintain.applyLevel();
			}

			reloadPanel();
		}
		
		/// <summary>
		/// Awards the negated pay amount at the action button in screen space, for example -300 for
		/// a pay amount of 300 and +200 for -200; nothing is awarded when the amount is 0.
		/// </summary>
		void scoringSpawnPrize()
		{
			int dollarAmount	= getPayAmount();
			
			if(dollarAmount != 0)
			{
				// The -dollarAmount flips the sign, so paying for an upgrade awards a negative
				// prize.
				Scoring.awardPrize(CooSpace.Screen, butAction.go, -dollarAmount);
			}
		}

		/// <summary>
		/// Rebuilds text, size and layout directly without the inflate tweens, then re-enters
		/// Inflated so captions are shown and the text types in again.
		/// </summary>
		void reloadPanel()
		{
			loadPanelText();
			computeSize();
			applyLayout();
			setFlow(PanelFlow.Inflated);
		}
		
		/// <summary>
		/// Only logs an error when hcon is null; execution continues in the caller.
		/// </summary>
		void hconCheck()
		{
			if(hcon == null)
			{
				Debug.LogError("GuiPanel.changeLevel() Unexpected homeController null-reference !");
			}
		}
		
	#region FlowControl
		/// <summary>
		/// 0 hides the root and stops animatePanel; 1 (inflating) and 2 (inflated) both show the
		/// root and keep animation running.
		/// </summary>
		public void activate(int a)
		{
			action = a;
			root.gameObject.SetActive(a >= 1);
		}
		
		void setFlow(PanelFlow state)
		{
			flow.setState(state, this);
		}
	#endregion

	#region Loading
		public void init(GuiDialogs guiDialogs, GameObject gameDialogs, string rootName, PanelType pt)
		{
			// The root name is a path under the game dialogs object, and initComponents loads
			// every button relative to this transform.
			root = gameDialogs.transform.Find(rootName);

			// The panel-type mask must exist before initComponents, because it decides which
			// buttons are created.
			loadPanelTypeMask(pt);
			initComponents(root);
			
			setFlow(PanelFlow.Disabled);
			activate(0);
		}
		
		void initComponents(Transform root)
		{
			head = new PanelHead(root);
			area = new PanelArea(root);
			body = new PanelBody(this, root);
			
			butSymbol = new PanelButton(ObjectLoader.loadGameObject(root, "Buttons/Symbol"), 0);
			butLiner  = new PanelButton(ObjectLoader.loadGameObject(root, "Buttons/Liner"),  0);
			butBody   = new PanelButton(ObjectLoader.loadGameObject(root, "Buttons/Body"),   0);

			// The bitwise | on bools evaluates every operand but gives the same result as ||.
			if(pmask.isProtectMaintain | pmask.isInventoryMissions | pmask.isInfo)
			{
				butLeft   = new PanelButton(ObjectLoader.loadGameObject(root, "Buttons/Left"),   1);
				butRight  = new PanelButton(ObjectLoader.loadGameObject(root, "Buttons/Right"),  1);
				butAction = new PanelButton(ObjectLoader.loadGameObject(root, "Buttons/Action"), 1);
			}
			
			if(pmask.isProtectMaintain | pmask.isStatsInventoryMissions | pmask.isInfo)
			{
				butCross  = new PanelButton(ObjectLoader.loadGameObject(root, "Buttons/Cross"),  2);
			}
		}
		
		/// <summary>
		/// Exactly one of the single-type flags matches the given type; the combined flags group
		/// types that share layout or loading code, and isAny is set to true unconditionally.
		/// </summary>
		void loadPanelTypeMask(PanelType t)
		{
			ptype = t;

			pmask.isAny					= (true);
			pmask.isAbout				= (t == PanelType.About);
			pmask.isAboutProtectMaintain= (t == PanelType.About 
										|  t == PanelType.Protect 
										|  t == PanelType.Maintain);
			pmask.isProtect				= (t == PanelType.Protect);
			pmask.isProtectMaintain		= (t == PanelType.Protect   | t == PanelType.Maintain);
			pmask.isMaintain			= (t == PanelType.Maintain);
			pmask.isStats				= (t == PanelType.Stats);
			pmask.isStatsInventory		= (t == PanelType.Stats		| t == PanelType.Inventory);
			pmask.isStatsInventoryMissions	= (t == PanelType.Stats	| t == PanelType.Inventory  | t == PanelType.Missions);
			pmask.isInventory			= (t == PanelType.Inventory);
			pmask.isInventoryMissions	= (t == PanelType.Inventory	| t == PanelType.Missions);
			pmask.isMissions			= (t == PanelType.Missions);
			pmask.isInfo				= (t == PanelType.Info);
		}
		
		/// <summary>
		/// Sets one flag per bloom type plus the Person-or-Car group used by the item browsing
		/// code; isAny is set to true unconditionally.
		/// </summary>
		void loadBloomTypeMask(BloomType t)
		{
			btype = t;
			
			bmask.isAny			= (true);
			bmask.isHome		= (t == BloomType.Home);
			bmask.isResids		= (t == BloomType.Resids);
			bmask.isPerson		= (t == BloomType.Person);
			bmask.isPersonCar	= (t == BloomType.Person	| t == BloomType.Car);
			bmask.isCar			= (t == BloomType.Car);
		}
		
		/// <summary>
		/// Clears the body lines, lets the matching loaders add lines or set texts, then activates
		/// the lines; the Info loader is keyed on the panel type alone, so it runs with any bloom
		/// type.
		/// </summary>
		void loadPanelText()
		{
			body.clearLines();
			
			if(bmask.isHome)		loadPanelTextHome();
			if(bmask.isPerson)		loadPanelTextPerson();
			if(bmask.isCar)			loadPanelTextCar();
			if(pmask.isInfo)		loadPanelTextInfo();
			
			body.activateLines();
		}
		
		/// <summary>
		/// When the roll completes, it is reset to 0 and switched off, the pending nextID becomes
		/// the focus, and the panel reloads so text and numbers show the new item.
		/// </summary>
		void itemsUpdateRoll()
		{
			if(tween.iroll.reached())
			{
				tween.iroll.set(0f, 0, 0f, false);
				sbrowse.focusID = sbrowse.nextID;
				reloadPanel();
			}
		}

		/// <summary>
		/// Car inventory titles read "Empty", "1 Item" or for example "4 Items"; car mission titles
		/// spell counts of one to five, show "(none)" for zero and "(lots..)" for six or more, so a
		/// count of 3 gives "(three)".
		/// </summary>
		void itemsUpdateTitle()
		{
			if(bmask.isPerson)
			{
				if(pmask.isInventory)
				{
					// The person inventory title uses the person's first name entry and the
					// store's total amount, for example "(7)".
					int amount		= store.totalAmount();
					string samount	= "("+ amount + ")";
					head.setTitle(pcon.names[0] + "'s Things", samount);
				}
				if(pmask.isMissions)
				{
					head.setTitle("> My Wish <", "(Mission)");
				}
			}
			
			if(bmask.isCar)
			{
				if(pmask.isInventory)
				{
					int amount	= store.totalAmount();
					string samount = "Empty";
					if(amount==1) samount = amount + " Item";
					if(amount>=2) samount = amount + " Items";
					head.setTitle("Car Inventory - ", " " + samount);
				}
				
				if(pmask.isMissions)
				{
					int amount = sbrowse.count;
					string samount = "none";
					if(amount==1) samount = "one";
					if(amount==2) samount = "two";
					if(amount==3) samount = "three";
					if(amount==4) samount = "four";
					if(amount==5) samount = "five";
					if(amount>=6) samount = "lots..";
					head.setTitle("Car Missions", "("+samount+")");
				}
			}
		}

		/// <summary>
		/// Shows a counter such as "3 / 8" for focusID 2 and capacity 8; capacity is used even on
		/// mission panels. For inventories it adds "x 5" when more than one of the focused item is
		/// held and "---" when none is.
		/// </summary>
		void itemsUpdateNums()
		{
			if(bmask.isPersonCar)
			{
				body.nums[0].setText((sbrowse.focusID+1).ToString());
				body.nums[1].setText("/");
				body.nums[2].setText((sbrowse.capacity).ToString());

				if(pmask.isInventory)
				{
					StoreItem item = store.itemGetFocused();
					body.nums[3].setText(item.netCount() > 1 ? "x "+item.netCount():String.Empty);
					body.nums[4].setText(item.netCount() < 1 ? "---":String.Empty);
				}
			}
		}

		/// <summary>
		/// Inventory names get a trailing "s" when more than one is held; a held item's name goes
		/// to name[0] and an item with none held goes to name[1], so only one of the two is filled.
		/// </summary>
		void itemsUpdateText()
		{
			if(bmask.isPersonCar)
			{
				if(pmask.isInventory)
				{
					StoreItem	item = store.itemGetFocused();
					// The about loop runs over body.abouts, so each item icon and mission must
					// supply at least that many about lines.
					string		name = item.icon.caption + (item.netCount() > 1 ? "s":String.Empty);
					body.name[0].setText(item.netCount() < 1 ? String.Empty:name);
					body.name[1].setText(item.netCount() > 0 ? String.Empty:name);

					for(int c=0; c<body.abouts.Length; c++)
					{
						body.abouts[c].setText(item.icon.abouts[c]);
					}
				}
				
				if(pmask.isMissions)
				{
					StoreMission smission = store.missionGetFocused();
					body.name[0].setText(smission.mcon.caption);
					body.name[1].setText(String.Empty);

					for(int c=0; c<body.abouts.Length; c++)
					{
						body.abouts[c].setText(smission.mcon.abouts[c]);
					}
				}
			}
		}

		/// <summary>
		/// Lays out the item strip around the focus. With focusID 2 and roll 0: slot 2 sits at x 0
		/// with scale 1.0, slot 3 at 1 + 0.5 = 1.5 with scale 0.8, slot 5 at 3.5, and slot 6 at 4.5
		/// is hidden. Halfway through a roll to the right (roll -0.5), slot 3 is at 0.5 + 0.25 =
		/// 0.75 with scale 0.9.
		/// </summary>
		void itemsUpdateIcons()
		{
			if(bmask.isPersonCar)
			{
				int k		= 0;
				int focus	= sbrowse.focusID;

				// Inventories show up to capacity slots, filling slots past count with the
				// placeholder sprite, while mission strips show only existing missions.
				int count	= pmask.isInventory ? store.ibrowse.count : store.mbrowse.count;
				int limit	= pmask.isInventory ? store.ibrowse.capacity : store.mbrowse.count;
				float roll	= tween.iroll.value;

				for(int c=0; c<body.items.Length; c++)
				{
					PanelSprite item	= body.items[c];
					// k rises with c, so the slot index passed to itemsSetIcon equals c.
					float ideltaFocus	= c - focus;
					float indexDelta	= 1*(ideltaFocus+roll);
					float indexMove		= Mathf.Clamp(indexDelta, -1, 1)*0.5f;
					float sizeScale		= (1-Mathf.Clamp01(Mathf.Abs(indexDelta)))*0.2f+0.8f;
					float posx			= indexDelta+indexMove;
					bool  onFocus		= ideltaFocus==0;

					// The 4.4 cut-off hides icons more than four steps from the centre; k<limit
					// hides slots beyond capacity or mission count.
					bool activ			= Mathf.Abs(posx) < 4.4f && k<limit;
					itemsSetIcon(item, activ, k, k < count, posx, sizeScale, onFocus);
					
					k++;
				}
			}
		}

		/// <summary>
		/// When active, it places and scales the icon at full alpha and sets either the stored
		/// sprite at index si or the placeholder sprite when pop is false; inactive icons are just
		/// hidden.
		/// </summary>
		void itemsSetIcon(PanelSprite icon, bool activ, int si, bool pop, float posx, float scale, bool focus)
		{
			if(activ)
			{
				icon.setPosX(posx);
				icon.setScale(scale, scale);
				icon.setColorAlpha(1f);

				if(pmask.isInventory)
				{
					// store.items is indexed only when pop is true, that is when si is below the
					// browser's count.
					icon.setSprite(pop ? store.items[si].icon.sprite : ItemMaster.itemNone.sprite, focus);
				}
				
				if(pmask.isMissions)
				{
					icon.setSprite(pop ? store.missions[si].mcon.sprite : MissionMaster.missionNone.sprite, focus);
				}
				
				icon.go.SetActive(true);
			}
			else
			{
				icon.go.SetActive(false);
			}
		}
		
		/// <summary>
		/// About shows the home title and lines. Protect shows the current level with the "got"
		/// lines when the pay amount is 0, and otherwise "Upgrade to:" or "Reduce to:" by the sign
		/// of the pay amount with the "get" lines. Maintain decides by the position of the
		/// selection instead.
		/// </summary>
		void loadPanelTextHome()
		{
			hconCheck();
			
			if(pmask.isAbout)
			{
				head.setTitle(hcon.titleText);
				
				foreach(string text in hcon.aboutInfo.lines)
				{
					body.addLine(text);
				}
			}

			if(pmask.isProtect)
			{
				HomeProtection protect = hcon.protect;
				HomeLevelText lText	= HomeMaster.getLevel(protect.select.level).protect;
				HomesPage hpage		= HomeMaster.protect;
				// The pay amount's sign picks the caption, so the cost computation and this text
				// must agree.
				int payAmount		= getPayAmount();

				head.setTitle(hpage.titleText);
				body.caps[1].setText(protect.getLevelName());

				// Caption colours 3 and 4 mark the current level and 1 and 2 mark a pending
				// change.
				if(payAmount == 0)
				{
					body.caps[0].setText("Current level:");
					body.caps[0].setColor(3);
					body.caps[1].setColor(4);
	
					foreach(string text in lText.got)
					{
						body.addLine(text);
					}
				}
				else
				{
					if(payAmount > 0)	body.caps[0].setText("Upgrade to:");
					if(payAmount < 0)	body.caps[0].setText("Reduce to:");
					body.caps[0].setColor(1);
					body.caps[1].setColor(2);
	
					foreach(string text in lText.get)
					{
						body.addLine(text);
					}
				}
			}
			
			if(pmask.isMaintain)
			{
				HomeMaintenance mnt = hcon.maintain;
				HomeLevelText lt	= HomeMaster.getLevel(mnt.select.level).maintain;
				HomesPage hpage		= HomeMaster.maintain;
				int payAmount		= getPayAmount();
				// Position 0 shows "Condition:"; otherwise a zero pay amount shows "About:", and a
				// nonzero one shows "Reduce to:" below zero or "Upgrade to:" above it with a "+"
				// after the level name.
				int position		= mnt.getPosition();

				head.setTitle(hpage.titleText);
				string sign = String.Empty;

				if(position == 0)
				{
					body.caps[0].setText("Condition:");
					body.caps[0].setColor(3);
					body.caps[1].setColor(4);
					body.caps[2].setColor(4);
	
					foreach(string text in lt.got)
					{
						body.addLine(text);
					}
				}
				else
				{
					if(payAmount == 0)	body.caps[0].setText("About:");
					else
					{
						if(position < 0)	body.caps[0].setText("Reduce to:");
						if(position > 0)	
						{
							body.caps[0].setText("Upgrade to:");
							sign = "+";
						}
					}

					body.caps[0].setColor(1);
					body.caps[1].setColor(2);
					body.caps[2].setColor(2);
					
					foreach(string text in lt.get)
					{
						body.addLine(text);
					}
				}

				// The level name and percent are written after the branches so that the sign
				// chosen above can be appended.
				body.caps[1].setText(mnt.getLevelName() + sign);
				body.caps[2].setText(mnt.select.percent+"%");
			}
		}
		
		/// <summary>
		/// Stats panels fill the name, load, range, health and about texts from car values;
		/// inventory and mission panels run the shared item loaders.
		/// </summary>
		void loadPanelTextCar()
		{
			if(pmask.isStats)
			{
			    string loadNow = ccon.getValue("loadNow") + " of " + ccon.getValue("loadMax")+ " oz."; 
				string rangeNow = ccon.getValue("rangeNow") + " of " + ccon.getValue("rangeMax") + " feet"; 
				
				string gear = ccon.getValue("healthGear").ToString();
				// This local named body hides the body field, which is why the lines below reach
				// the panel through this.body.
				string body = ccon.getValue("healthBody") + " %"; 
					
				this.head.setTitle("Car Statistics");
				
				this.body.name[0].setText(ccon.screenName);
				this.body.name[0].setColors(ccon.screenColors[2], ccon.screenColors[1]);
				
				this.body.loads[0].setText("Load:");
				this.body.loads[1].setText(loadNow);
				
				this.body.ranges[0].setText("Range:");
				this.body.ranges[1].setText(rangeNow);
				
				this.body.health[0].setText("Condition:");
				this.body.health[1].setText(gear);
				this.body.health[3].setText("gear");
				this.body.health[5].setText("/");
				this.body.health[2].setText(body);
				this.body.health[4].setText("body");

				for(int c=0; c < this.body.abouts.Length; c++)
				{
					this.body.abouts[c].setText(ccon.about[c]);
				}
			}

			if(pmask.isInventoryMissions)
			{
				itemsUpdateTitle();
				itemsUpdateNums();
				itemsUpdateText();
				itemsUpdateIcons();
			}
		}

		/// <summary>
		/// Person About panels show the full name and about lines; inventory and mission panels
		/// reuse the same item loaders as the car.
		/// </summary>
		void loadPanelTextPerson()
		{
			if(pmask.isAbout)
			{
				head.setTitle(pcon.fullname);

				foreach(string text in pcon.aboutInfo.lines)
				{
					body.addLine(text);
				}
			}

			if(pmask.isInventoryMissions)
			{
				itemsUpdateTitle();
				itemsUpdateNums();
				itemsUpdateText();
				itemsUpdateIcons();
			}
		}

		/// <summary>
		/// Titles and lines depend on itype; any other info type leaves the title and lines empty.
		/// </summary>
		void loadPanelTextInfo()
		{
			if(pmask.isInfo)
			{
				// The label of the currently aimed object is placed between asterisks in the first
				// line.
				string label = ObjectMaster.getMyAimInfo().label;

				if(itype == InfoType.NotInReach)
				{
					head.setTitle("Range Notification");
					body.addLines
					(
						 "Come closer to * " + label + " *",
						 " to inspect and maintain that object"
					);
				}
				
				if(itype == InfoType.NotInCar)
				{
					head.setTitle("Access Notification");
					body.addLines
					(
						 "Hop in and drive * " + label + " *",
						 "to get full information and control"
					);
				}
			}
		}
	#endregion

		/// <summary>
		/// Applies one alpha to head, body and area, and to the buttons only on panel types that
		/// created left, right and action buttons.
		/// </summary>
		public void setAlphas(float a)
		{
			head.setAlphas(a);
			body.setAlphas(a);
			area.setAlphas(a);

			// butCross also exists on Stats panels, but this branch does not include them.
			if(pmask.isProtectMaintain | pmask.isInventoryMissions | pmask.isInfo)
			{
				butCross.setAlpha(a);

				butLeft.setAlpha(a);
				butAction.setAlpha(a);
				butRight.setAlpha(a);
			}
		}

		/// <summary>
		/// Sets the body to a target size computed from the panel type. Protect with five lines of
		/// text width 10 gives w = 10 - 0.5 = 9.5 and h = max(5*0.8+2, 4.5) = 6; Info with one line
		/// of width 6 gives w = 8 and h = max(1.8, 1.5) = 1.8.
		/// </summary>
		public void computeSize()
		{
			const float lineStep		= 0.8f;
			const float infoLineStep	= 0.8f;
			
			// target sizes
			float w			= -1f;
			// w and h start at -1 so that a panel type matching no branch leaves the body size
			// unchanged.
			float h			= -1f;
			
			if(pmask.isInfo)
			{
				// Info panels are at least 8 wide, and an About panel with 10 lines gets
				// 10*0.8-0.4 = 7.6 high at its text width.
				w			= Mathf.Max(getTextWidth(1), 8f);
				h			= Mathf.Max(body.lineCount*infoLineStep+1f, 1.5f);
			}
			
			if(pmask.isAbout)
			{
				w			= getTextWidth(1);
				h			= body.lineCount*lineStep-0.4f;
			}
			
			if(pmask.isProtectMaintain)
			{
				w			= Mathf.Max(getTextWidth(1), 8f) - 0.5f;
				h			= Mathf.Max(body.lineCount*lineStep+2f, 4.5f);
			}

			// initial size (they should be as long as a reasonably filled panel complete with title)
			if(pmask.isStats)
			{
				w			= Mathf.Max(getTextWidth(1), 8f)-0.5f;
				// Stats, Inventory and Missions take fixed heights, since each Max compares two
				// constants, and only their width follows the text.
				h			= Mathf.Max(5.95f, 2.5f);
			}
			
			if(pmask.isInventory)
			{
				w			= Mathf.Max(getTextWidth(1), 9f)-0.5f;
				h			= Mathf.Max(5.6f, 2.5f);
			}
			
			if(pmask.isMissions)
			{
				w			= Mathf.Max(getTextWidth(1), 9f)-0.5f;
				h			= Mathf.Max(6.2999997f, 2.5f);
			}

			// The guard skips setSize when either size was left at -1.
			if(w >= 0 && h >= 0)
			{
				body.setSize(w, h);
			}
		}
		
		/// <summary>
		/// Starts at 0 and passes w by reference through the title and then through the body lines
		/// or the about texts, depending on the panel type, each of which can update it.
		/// </summary>
		float getTextWidth(int textSelect)
		{
			float w = 0f;
			
			// textSelect 1 is the only value passed in the shown calls.
			head.updateTitleWidth(textSelect, ref w);
			
			if(pmask.isAboutProtectMaintain | pmask.isInfo)
			{
				for(int c=0; c<body.lineCount; c++)
					body.lines[c].updateWidth(textSelect, ref w);
			}
			if(pmask.isStatsInventoryMissions)
			{
				for(int c=0; c<body.abouts.Length; c++)
					body.abouts[c].updateWidth(textSelect, ref w);
			}
	
			return w;
		}
		
		
		// body.width / body.height in synch with tween.width / tween.height  -- producing animation
		public void applyLayout()
		{
			// Runs after every size change; adaptButtons and adaptIcons read body.width and
			// body.height, so setSize must come first.
			adaptLines();
			adaptShape();
			adaptButtons();
			adaptIcons();
			adaptNums();
		}

		void adaptLines()
		{
			body.adaptLines();
		}
		
		/// <summary>
		/// Builds a 3x3 frame around the body: with width 8 and height 4, hw is 4.5 and hh is 2.5,
		/// so 1x1 corners sit at (±4.5, ±2.5) around an 8x4 centre, with edge pieces stretched
		/// between them. It also places the head symbol, titles, underline and the symbol, liner,
		/// cross and body buttons for the panel type.
		/// </summary>
		void adaptShape()
		{
			// shape (responding to changing size)
			float wd = body.width;
			// The extra 0.5 centres each unit-sized edge piece half a unit outside the body.
			float hw = wd*0.5f+0.5f;
			float hd = body.height;
			float hh = hd*0.5f+0.5f;
			
			if(pmask.isAboutProtectMaintain)
			{
				head.symbol.setPos(-hw+0.2f, hh+0.35f);
			}

			if(pmask.isStatsInventoryMissions)
			{
				head.symbol.setPos(-hw+0.35f+0.05f, hh-0.05f);
			}

			if(pmask.isInfo)
			{
				head.symbol.setPos(-hw+0.35f, hh-0.05f);
			}
            
			if(pmask.isAboutProtectMaintain | pmask.isStats)
			{
				head.titles[0].setPos(0f, hh);
			}

			if(pmask.isInfo)
			{
				head.titles[0].setPos(0f, hh);
			}

			if(bmask.isCar)
			{
				if(pmask.isInventory)
				{
					head.titles[0].setPos(-1.25f, hh);
					head.titles[1].setPos(1f,  hh);
				}
				if(pmask.isMissions)
				{
					head.titles[0].setPos(-1.25f, hh);
					head.titles[1].setPos(1f,  hh);
				}
			}

			if(bmask.isPerson)
			{
				if(pmask.isInventory)
				{
					head.titles[0].setPos(-0.5f, hh);
					head.titles[1].setPos(2f,  hh);
				}
				if(pmask.isMissions)
				{
					head.titles[0].setPos(-1.25f, hh);
					head.titles[1].setPos(1f,  hh);
				}
			}
			
			if(pmask.isAny)
			{
				head.uline.setPos(0, hh-0.5f);
			}
			
			if(pmask.isAboutProtectMaintain)
			{
				head.uline.setScale(wd*1.5f, 1.1f);
			}

			if(pmask.isStatsInventoryMissions)
			{
				head.uline.setScale(wd*19.25f, 1.25f);
			}
			             
			if(pmask.isInfo)
			{
				head.uline.setScale(wd*19.5f, 1.25f);
			}
			//body
			if(pmask.isAny)
			{
				// isAny is true for every panel, so the nine pieces are laid out first and p2 may
				// be overridden below.
				area.p1.setRect(-hw, hh, 1f, 1f);
				area.p2.setRect(0,   hh, wd, 1f);
				area.p3.setRect(+hw, hh, 1f, 1f);
				
				area.p4.setRect(-hw, 0,  1f, hd);
				area.p5.setRect(0,   0,  wd, hd);
				area.p6.setRect(+hw, 0,  1f, hd);
				
				area.p7.setRect(-hw, -hh, 1f, 1f);
				area.p8.setRect(0,   -hh, wd, 1f);
				area.p9.setRect(+hw, -hh, 1f, 1f);
			}
			
			if(pmask.isAboutProtectMaintain)
			{
				// On About, Protect and Maintain panels the top edge is shifted right by 0.35 and
				// narrowed by 0.7.
				area.p2.setRect(+0.35f, hh, wd-0.7f, 1f);
				
				butSymbol.setRect(-hw+0.2f, +hh+0.25f, 1f, 1f);
				butLiner.setRect(0, +hh, wd+2, 1f);
			}

			if(pmask.isProtectMaintain
			|  pmask.isStatsInventoryMissions
			|  pmask.isInfo)
			{
				butCross.setRect(+hw-0.25f, +hh-0.05f, 1f, 1f);
			}

			if(pmask.isAboutProtectMaintain
			|  pmask.isStatsInventoryMissions
			|  pmask.isInfo)
			{
				butBody.setRect(0, 0, wd+2, hd+2);
			}
		}
		
		/// <summary>
		/// Places the action button centred 0.3 below the body's lower edge. Home panels spread
		/// left and right to the body sides and label the action "Ok", "Pay N" or "Get N" by the
		/// pay amount, while car and person panels keep the current x of left and right and only
		/// move them down.
		/// </summary>
		void adaptButtons()
		{
			// shape (responding to changing size)
			float wd = body.width;
			// The body half height plus 0.3 places the buttons below the lower edge; for height 4
			// that is y = -2.3.
			float hw = wd*0.5f;
			float hd = body.height;
			float hh = hd*0.5f+0.3f;

			if(pmask.isInfo)
			{
				butAction.setRect(0,  -hh, 1f, 1f);
				butLeft.setRect  (-hw+0.5f, -hh, 1f, 1f);
				butRight.setRect (+hw-0.5f, -hh, 1f, 1f);
			}
			
			if(bmask.isHome && pmask.isProtectMaintain)
			{
				butAction.setRect(0,  -hh, 1f, 1f);
				butLeft.setRect  (-hw, -hh, 1f, 1f);
				butRight.setRect (+hw, -hh, 1f, 1f);

				// A pay amount of -250 gives "Get 250", 250 gives "Pay 250", and 0 keeps "Ok".
				string action = "Ok";
				int payAmount = getPayAmount();
				if(payAmount < 0) action = "Get " + Mathf.Abs(payAmount);
				if(payAmount > 0) action = "Pay " + Mathf.Abs(payAmount);
				butAction.setText(action, 1);
			}

			if(bmask.isCar && pmask.isInventoryMissions)
			{
				butAction.setRect(0,  -hh, 1f, 1f);
				// Only y changes here; x keeps the position left from the scene or an earlier
				// setRect.
				butLeft.setRect  (butLeft.go.transform.localPosition.x,  -hh, 1f, 1f);
				butRight.setRect (butRight.go.transform.localPosition.x, -hh, 1f, 1f);
				
				if(pmask.isInventory)
				{
					butAction.setText("Unload", 1);
				}
				if(pmask.isMissions)
				{
					butAction.setText("Start/Cancel", 1);
				}
			}
			
			if(bmask.isPerson && pmask.isInventoryMissions)
			{
				butAction.setRect(0,  -hh, 1f, 1f);
				butLeft.setRect  (butLeft.go.transform.localPosition.x,  -hh, 1f, 1f);
				butRight.setRect (butRight.go.transform.localPosition.x, -hh, 1f, 1f);
				
				if(pmask.isInventory)
				{
					StoreItem item = store.itemGetFocused();
					string action = "Ok";
					if(item.concern == ItemConcern.Owned)		action = "Ok";
					if(item.concern == ItemConcern.Wished)	action = "Wish...";
					butAction.setText(action, 1);
				}

				if(pmask.isMissions)
				{
					butAction.setText("Accept", 1);
				}
			}
		}

		/// <summary>
		/// Shows level stars near the top of the body for home property panels: star 0 alone at
		/// level 0, and stars 1 to 3 for each level reached.
		/// </summary>
		void adaptIcons()
		{
			float x,y;

			if(pmask.isProtect)
			{
				hconCheck();
				x = +1.6f;
				y = body.height*0.5f-0.7f;

				// Protect stars line up 0.8 apart starting at x 1.6, so level 2 shows stars 1 and
				// 2 at 1.6 and 2.4.
				int lvlo = hcon.protect.select.level;
				body.stars[0].go.SetActive(lvlo == 0);
				body.stars[0].setPos(x, y);
				body.stars[1].go.SetActive(lvlo >= 1);
				body.stars[1].setPos(x,     y);
				body.stars[2].go.SetActive(lvlo >= 2);
				body.stars[2].setPos(x+0.8f, y);
				body.stars[3].go.SetActive(lvlo >= 3);
				body.stars[3].setPos(x+1.6f, y);
			}
			
			if(pmask.isMaintain)
			{
				hconCheck();
				x = +3.3f;
				y = body.height*0.5f-0.7f;

				int lvlo = hcon.maintain.select.level;
				
				body.stars[0].go.SetActive(lvlo == 0);
				body.stars[0].setPos(x, y);

				body.stars[1].go.SetActive(lvlo >= 1);
				body.stars[2].go.SetActive(lvlo >= 2);
				body.stars[3].go.SetActive(lvlo >= 3);

				// Maintain stars are grouped around x 3.3: one star at 0.6 size, two side by side
				// at x ∓ 0.3, or three in a triangle with one on top.
				if(lvlo == 1)
				{
					body.stars[1].setRect(x, y, 0.6f, 0.6f);
				}

				if(lvlo == 2)
				{
					body.stars[1].setRect(x-0.3f, y, 0.5f, 0.5f);
					body.stars[2].setRect(x+0.3f, y, 0.5f, 0.5f);
				}

				if(lvlo == 3)
				{
					body.stars[1].setRect(x-0.25f, y-0.16f, 0.4f, 0.4f);
					body.stars[2].setRect(x+0.25f, y-0.16f, 0.4f, 0.4f);
					body.stars[3].setRect(x+0.00f, y+0.24f, 0.4f, 0.4f);
				}
			}
		}

		/// <summary>
		/// On inventory and mission panels all number texts are shown fully in mode 2, replacing
		/// any partial typing state.
		/// </summary>
		void adaptNums()
		{
			if(pmask.isInventoryMissions)
			{
				foreach(PanelLiner lin in body.nums)
				{
					lin.showText(2);
				}
			}
		}
		
		
	#region GameControl
		/// <summary>
		/// Only Protect and Maintain panels cost anything; the level leap cost for the panel type
		/// is cast to int, dropping any fraction, and all other panel types return 0.
		/// </summary>
		int getPayAmount()
		{
			int amount = 0;
			
			if(pmask.isProtectMaintain)
			{
				hconCheck();
				// ptype selects whether the protection or the maintenance leap is priced.
				amount = (int)hcon.getLevelLeapCosts(ptype);
			}
			
			return amount;
		}

		/// <summary>
		/// True whenever the pay amount is 0, which includes every panel type other than Protect
		/// and Maintain.
		/// </summary>
		public bool gotLevel()
		{
			return getPayAmount() == 0;
		}
	#endregion
	#endregion
	#endregion
	}
}
