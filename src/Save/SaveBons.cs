/*
 * Takes a snapshot of the coin and good pools for a save. SaveCoins and SaveGoods each walk a
 * linked list of live controls and fill a new array in list order, one entry per control. Each
 * entry copies the control's index, type and state and whether its GameObject is active, then
 * hands off to a vars snapshot and to SaveBodyKinex for the transform and rigidbody. An empty list
 * gives an empty array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TCar.Save {
// --- coins and goods of the pools -----------------------------------

    [Serializable]
    public class SaveCoins {

        public SaveCoin[] coins;

        public void export( LinkedList<CoinControl> list ) {
            // A new array sized to the list is made on each call, so nothing from an earlier
            // export survives.
            coins = new SaveCoin[ list.Count ];
            int k = 0;
            foreach( CoinControl o in list ) {
                coins[k] = new SaveCoin();
                // k is read before it grows, so the entry just created is the one exported: for
                // three coins the indices run 0, 1, 2.
                coins[k++].export( o );
            }
        }
    }

    [Serializable]
    public class SaveCoin {

        public int index;
        public float value;
        public CoinType type;
        public CoinState state;
        public int activate;
        /// <summary>
        /// These are created with the entry, so export can write into them without a null check.
        /// </summary>
        public SaveCoinVars vars = new SaveCoinVars();
        public SaveBodyKinex kinex = new SaveBodyKinex();

        public void export( CoinControl o ) {
            index = o.index;
            value = o.value;
            type = o.type;
            state = o.state;
            // Stored as 1 for active and -1 for inactive rather than as a bool; the smoke snapshot
            // uses 1 and 0 instead.
            activate = o.gob.activeSelf ? 1 : -1;
            vars.export( o.vars );
            kinex.export( o.kinex );
        }
    }

    [Serializable]
    public class SaveCoinVars {

        public int frame;
        public bool touched, charged, survives;
        public float aspeed, charge, capacity;
        public float gravity, time, x;

        public void export( CoinVars o ) {
            frame = o.frame;
            touched = o.touched;
            charged = o.charged;
            survives = o.survives;
            aspeed = o.aspeed;
            charge = o.charge;
            capacity = o.capacity;
            gravity = o.gravity;
            time = o.time;
            x = o.x;
        }
    }

    [Serializable]
    public class SaveGoods {

        public SaveGood[] goods;

        public void export( LinkedList<GoodControl> list ) {
            goods = new SaveGood[ list.Count ];
            int k = 0;
            foreach( GoodControl o in list ) {
                goods[k] = new SaveGood();
                goods[k++].export( o );
            }
        }
    }

    [Serializable]
    public class SaveGood {

        public int index;
        public string label;
        public GoodType type;
        public GoodGroup group;
        /// <summary>
        /// The live ItemControl is kept as a reference, not copied field by field like the other
        /// values.
        /// </summary>
        public ItemControl item;
        public GoodState state;
        public int activate;
        public SaveGoodVars vars = new SaveGoodVars();
        public SaveBodyKinex kinex = new SaveBodyKinex();

        public void export( GoodControl o ) {
            index = o.index;
            label = o.label;
            type = o.type;
            group = o.group;
            item = o.item;
            state = o.state;
            activate = o.gob.activeSelf ? 1 : -1;
            vars.export( o.vars );
            kinex.export( o.kinex );
        }
    }

    [Serializable]
    public class SaveGoodVars {

        public int frame;
        public float alpha;
        public bool touched;
        public float arot1, arot2, adrag;
        public float gravity, time, x;

        public void export( GoodVars o ) {
            frame = o.frame;
            alpha = o.alpha;
            touched = o.touched;
            arot1 = o.arot1;
            arot2 = o.arot2;
            adrag = o.adrag;
            gravity = o.gravity;
            time = o.time;
            x = o.x;
        }
    }
}
