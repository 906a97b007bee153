/*
 * Snapshots a car's store for a save: the load numbers and slot counts, the browse state of items
 * and of missions, and one entry per stored item and per mission. export builds fresh arrays sized
 * to the store's collections and fills them by index, so entry k matches o.items[k] or
 * o.missions[k].
 */
using System;

namespace TCar.Save {
// --- a car's store: items and missions ------------------------------

    [Serializable]
    public class SaveStore {

        public float payload, curload;
        public int loadSlots, missionSlots;
        public SaveBrowse ibrowse = new SaveBrowse();
        public SaveBrowse mbrowse = new SaveBrowse();
        public SaveItem[] items;
        public SaveMission[] missions;

        public void export( StoreControl o ) {
            payload = o.payload;
            curload = o.curload;
            loadSlots = o.loadSlots;
            missionSlots = o.missionSlots;
            ibrowse.export( o.ibrowse );
            mbrowse.export( o.mbrowse );
            // Filling by index keeps the store's order; an empty collection gives an empty array.
            items = new SaveItem[ o.items.Count ];
            for( int k = 0 ; k < items.Length ; k++ ) {
                items[k] = new SaveItem();
                items[k].export( o.items[k] );
            }
            missions = new SaveMission[ o.missions.Count ];
            for( int k = 0 ; k < missions.Length ; k++ ) {
                missions[k] = new SaveMission();
                missions[k].export( o.missions[k] );
            }
        }
    }

    [Serializable]
    public class SaveBrowse {

        public int count, capacity;

        public void export( StoreBrowse o ) {
            count = o.count;
            capacity = o.capacity;
        }
    }

    [Serializable]
    public class SaveItem {

        public ItemType type;
        public int amount;
        public ItemConcern concern;
        public MissionType missionType;
        public string[] about;

        public void export( StoreItem o ) {
            // The type comes from the item's icon, not from the item itself.
            type = o.icon.type;
            amount = o.amount;
            concern = o.concern;
            missionType = o.missionType;
            // about is assigned, not copied, so the snapshot and the store item share one string
            // array.
            about = o.about;
        }
    }

    [Serializable]
    public class SaveMission {

        public MissionType type;
        public MissionStatus status;
        public string[] about;

        public void export( StoreMission o ) {
            // The mission type is read from the mission's mcon.
            type = o.mcon.type;
            status = o.status;
            about = o.about;
        }
    }
}
