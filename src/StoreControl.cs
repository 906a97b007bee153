/*
 * Holds the car's cargo and missions: item and mission lists with slot limits, a weight payload
 * and a dump budget per session. update copies list sizes and slot limits into the browse counters
 * and recomputes the current load. The lookups, itemFind, totalWeight and totalAmount loop up to
 * ibrowse.count rather than the list size, so update has to follow any list change. loadGood and
 * unloadItem chain those helpers, log a result line and return success. itemDump marks units for
 * unloading within the budget that startSession sets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TCar
{
	[Serializable]
	public class StoreControl
	{
		public StoreSession session = new StoreSession ();
		public float payload;
		public float curload;
		public int loadSlots;
		public int missionSlots;
		public StoreBrowse ibrowse;
		public StoreBrowse mbrowse;
		public List<StoreItem> items;
		public List<StoreMission> missions;
		public static StoreItem itemNone;
		public static StoreMission missionNone;

		/// <summary>
		/// Creates the placeholders the focused getters return when their focus index is out of
		/// range.
		/// </summary>
		public static void init ()
		{
			itemNone = new StoreItem (ItemType.None, 0, ItemConcern.None, MissionType.None);
			missionNone = new StoreMission (MissionType.None, MissionStatus.None);
		}

		public void import (TCar.Save.SaveStore o)
		{
			payload = o.payload;
			curload = o.curload;
			loadSlots = o.loadSlots;
			missionSlots = o.missionSlots;
			ibrowse.import (o.ibrowse);
			mbrowse.import (o.mbrowse);
			// Expects both lists to exist already; the browse counters come from the save and stay
			// as loaded until update runs.
			items.Clear ();
			missions.Clear ();
			foreach (TCar.Save.SaveItem si in o.items)
				items.Add (new StoreItem (si));
			foreach (TCar.Save.SaveMission ms in o.missions)
				missions.Add (new StoreMission (ms));
		}

		public void update ()
		{
			ibrowse.count = items.Count;
			ibrowse.capacity = loadSlots;
			mbrowse.count = missions.Count;
			mbrowse.capacity = missionSlots;
			curload = totalWeight ();
		}

		public void startSession ()
		{
			session.log = 0;
			session.sound = 0;
			session.changed = false;
			session.dumpCount = 0;
			// Allows up to 12 units to be marked for dumping in one session.
			session.dumpCapactiy = 12;
			for (int i = 0; i < items.Count; i++)
				items [i].dumped = 0;
			update ();
		}

		public bool useChange ()
		{
			// Read-and-clear: a change is reported by only one call.
			bool ch = session.changed;
			session.changed = false;
			return ch;
		}

		public bool notChanged ()
		{
			return !session.changed;
		}

		public bool itemAdd (ItemType type, int i)
		{
			// i is a slot index, not a type; -1 from itemFind yields null and opens a new slot. An
			// existing stack is incremented with no slot or weight check here, and type is then
			// ignored.
			StoreItem s = itemGet (i);
			if (s != null) {
				s.amount++;
				return true;
			}
			if (ibrowse.count < ibrowse.capacity) {
				StoreItem add = new StoreItem (type, 1, ItemConcern.Owned, MissionType.None);
				items.Add (add);
				update ();
				return true;
			}
			return false;
		}
	
		public void itemDump (StoreItem item)
		{
			// The & operator evaluates both sides; netCount above 0 means at least one unit of the
			// item is not yet marked.
			bool ok = session.dumpCount < session.dumpCapactiy & item.netCount () > 0;
			if (ok) {
				item.dumped++;
				session.dumpCount++;
				session.changed = true;
			}
			// Feedback is given even when the mark is refused.
			session.dumpFeedback (item);
		}

		public bool itemRemove (int i)
		{
			StoreItem s = itemGet (i);
			if (s == null) 
				return false;
			if (s.amount > 0)
				s.amount--;
			// Removes the slot when the stack reaches 0, e.g. amount 1 becomes 0; a stack that
			// already held 0 is removed as well.
			if (s.amount == 0) {
				items.RemoveAt (i);
				update ();
			}
			return true;
		}

		public int itemFind (ItemType type)
		{
			for (int i = 0; i < ibrowse.count; i++)
				if (type == items [i].icon.type)
					return i;
			return -1;
		}

		public bool canCarry (float weight)
		{
			// A load that lands exactly on payload is allowed: payload 100 with 90 loaded accepts
			// 10 but refuses 10.5.
			return !(totalWeight () + weight > payload);
		}

		public float totalWeight ()
		{
			float tot = 0;
			for (int i = 0; i < ibrowse.count; i++)
				tot += items [i].icon.weightOz * items [i].amount;
			return tot;
		}

		public int totalAmount ()
		{
			int amo = 0;
			for (int i = 0; i < ibrowse.count; i++)
				amo += items [i].amount;
			return amo;
		}

		private StoreItem itemGet (int index)
		{
			return index >= 0 & index < ibrowse.count ? items [index] : null;
		}

		public StoreItem itemGetFocused ()
		{
			int fi = ibrowse.focusID;
			return fi >= 0 & fi < items.Count ? items [fi] : itemNone;
		}

		public StoreMission missionGetFocused ()
		{
			int fm = mbrowse.focusID;
			return fm >= 0 & fm < missions.Count ? missions [fm] : missionNone;
		}

		public void missionTryFocus (GuiPanel panel)
		{						// focus specific mission
			int fi = ibrowse.focusID;
			// Expects ibrowse.focusID to index an existing item.
			ItemConcern ic = items [fi].concern;
			MissionType mt = items [fi].missionType;
			if (ic == ItemConcern.Wished) {
				int mi = missionFind (mt);
				if (mi >= 0)
					mbrowse.focusID = mi;
			}
		}
	
		private int missionFind (MissionType type)
		{
			for (int i = 0; i < missions.Count; i++)
				if (missions [i].mcon.type == type)
					return i;
			return -1;
		}

		public bool unloadItem (ItemType type)
		{
			int i = itemFind (type);
			bool removed = itemRemove (i);
			int e = removed ? 0 : 1;		// error code
			return check (LoadType.Unload, e);
		}

		public bool loadGood (GoodControl gc)
		{
			int e = 0;
			// while(true) serves as a breakable block; e is set before each check, so the first
			// failing check decides the code: 1 not loadable, 2 overweight, 3 no free slot.
			while (true) {
				e = 1;
				if (!gc.isLoadable ())
					break;	
				e = 2;
				if (!canCarry (gc.item.weightOz))
					break;
				int slot = itemFind (gc.item.type);
				bool added = itemAdd (gc.item.type, slot);
				e = 3;
				if (!added)
					break;
				e = 0;
				break;
			} // while
			// Recomputed even when loading failed.
			curload = totalWeight ();
			return check (LoadType.Load, e);
		}

		private bool check (LoadType type, int e)
		{						// e=errorcode
			// A code with no message here leaves only the method prefix in the log line.
			string s = string.Empty;
			if (type == LoadType.Load) {
				s = "CarMaster.loadGood() ";
				if (e == 0)
					s += "..Done!";
				if (e == 1)
					s += "..Sorry, this Good-type cannot be loaded.";
				if (e == 2)
					s += "..Sorry, this Good would overload the Car.";
				if (e == 3)
					s += "..Sorry, there is no free space to load the Good.";
			}
			if (type == LoadType.Unload) {
				s = "CarMaster.unloadItem() ";
				if (e == 0)
					s += "..Done!";
				if (e == 1)
					s += "..Sorry, this Item-type was not found in the Cargo.";
			}
			Debug.Log (s);
			return e == 0;
		}
	}
}
