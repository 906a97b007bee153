/*
 * Data records behind the store: browse counters, item and mission entries resolved from their
 * type to control objects through ItemMaster and MissionMaster, and the per-session dump state.
 * Items and missions can be built from explicit values or from save records, and the about text is
 * copied into a new array rather than shared. StoreSession.dumpFeedback turns the dump counters
 * into a log code, a sound index and on-screen text.
 */
using UnityEngine;
using System;

namespace TCar {
[Serializable]
public class StoreBrowse
{
	public int count;		// number of used slots
	public int focusID;
	public int capacity;	// number of available slots
	public int nextID;
	public bool slots = true;
	
	public StoreBrowse ()
	{
	}

	public void import (TCar.Save.SaveBrowse o)
	{
		count = o.count;
		// Focus, nextID and slots are reset on import rather than restored.
		focusID = 0;
		capacity = o.capacity;
		nextID = 0;
		slots = true;
	}
}

[Serializable]
public class StoreItem
{
	public ItemControl icon;				// icon/item type
	public int amount;						// amount of items
	public int dumped;						// amount of items to unload (dump)
	public ItemConcern concern;
	public MissionType missionType;
	public string[] about;					// text done via extra-dialog

	public StoreItem (ItemType type, int quantity, ItemConcern concern, MissionType mtype)
	{
		set (type, quantity, concern, mtype);
		about = new string[  ]{ };
	}

	public StoreItem (TCar.Save.SaveItem o)
	{
		set (o.type, o.amount, o.concern, o.missionType);
		// A new array, so later changes to the save record's text do not reach this item.
		about = new string[ o.about.Length ];
		o.about.CopyTo (about, 0);
	}
		
	public void set (ItemType type, int amount, ItemConcern concern, MissionType mtype)
	{
		icon = ItemMaster.itemControl (type);
		this.amount = amount;
		this.concern = concern;
		this.missionType = mtype;
	}

	public int netCount ()
	{
		// Units left after dumping: amount 5 with 2 marked gives 3.
		return amount - dumped;
	}
}

[Serializable]
public class StoreMission
{
	public MissionControl mcon;
	public MissionStatus status;
	public string[] about;					// text done via extra-dialog

	public StoreMission (MissionType type, MissionStatus status)
	{
		set (type, status);
		about = new string[  ]{ };
	}

	public StoreMission (TCar.Save.SaveMission o)
	{
		mcon = MissionMaster.missionControl (o.type);
		status = o.status;
		about = new string[ o.about.Length ];
		o.about.CopyTo (about, 0);
	}

	public void set (MissionType type, MissionStatus status)
	{
		mcon = MissionMaster.missionControl (type);
		this.status = status;
	}
}

[Serializable]
public class StoreSession
{
	public int log;		// log code
	public int sound;	// soundfx index
	public bool changed;
	public int dumpCount;	// items amount scheduled for removal (dump)
	public int dumpCapactiy;	// capacity limit for removal (dump)
	
	public StoreSession ()
	{
	}

	public void dumpFeedback (StoreItem item)
	{
		// Later checks override earlier ones, so a fully marked item gets code 2 even when the
		// limit is also reached.
		log = 0;
		if (dumpCount >= dumpCapactiy)
			log = 1;
		if (item.netCount () == 0)
			log = 2;
		// The placeholder item of type None gets no sound and no message.
		bool ok = item.icon.type != ItemType.None;
		if (ok) {
			// log is always 0 to 2 here, so the running unload count is shown for every real item,
			// with a head message added for codes 1 and 2.
			if (log >= 0) {
				sound = 1;
				GuiText.pop (GuiText.Pos.Foot1, 3, "Items to unload: " + dumpCount);
			}
			if (log == 1) {
				sound = 1;
				GuiText.pop (GuiText.Pos.Head, 1.5f, "Unload limit reached!");
			}
			if (log == 2) {
				sound = 2;
				// One marked unit gives the singular message; two or more give "All …s".
				if (item.dumped <= 1)
					GuiText.pop (GuiText.Pos.Head, 1.5f, item.icon.caption + " will be unloaded");
				if (item.dumped >= 2)
					GuiText.pop (GuiText.Pos.Head, 1.5f, "All " + item.icon.caption + "s will be unloaded");
			}	
		}
	}
}

} // namespace TCar
