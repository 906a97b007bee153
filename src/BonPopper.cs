/*
 * Spawns a wave of coins or goods over time through the static instance o. newWave sets up the
 * wave, and each updateFrame call pops as many items as the elapsed time allows. Each pop places
 * its item either around the source transform or at points stepping along the roads ahead, then
 * starts a pooled coin or good with a push. A List wave uses the items and goods in list by index,
 * so list must hold at least count entries before such a wave starts.
 */
using System.Collections.Generic;
using TCar.Save;
using UnityEngine;

namespace TCar
{
    // pops waves of coins and goods out of their pools
    public class BonPopper : MonoBehaviour
    {
        public PopList list = new PopList();
        public int done;
        public int total;
        public int remain;
        public float rate;
        /// <summary>
        /// seconds between pops, 1 / rate; ctime gathers frame time toward the next pop and keeps
        /// the leftover.
        /// </summary>
        public float dtime;
        public float ctime;
        public float height;
        public Transform source;
        public PopRun run;
        public PopType type;
        public PopKind kind;

        public static BonPopper o;

        /// <summary>
        /// Pattern waves cycle this order by pop index.
        /// </summary>
        private static readonly CoinType[] pattern = { CoinType.Copper, CoinType.Silver, CoinType.Golden };

        private void Awake() {
            o = this;
        }
        public void init() {
            list.reset();
            done = total = remain = 0;
        }
        public void import(SavePopper o) {
            list.reset();
            // goods are looked up again from their item types through add, keeping both lists
            // aligned.
            foreach (ItemType it in o.list.items) {
                list.add(it);
            }
            done = o.done;
            total = o.total;
            remain = o.remain;
            rate = o.rate;
            dtime = o.dtime;
            ctime = o.ctime;
            height = o.height;
            source = o.source;
            run = o.run;
            type = o.type;
            kind = o.kind;
        }
        public void newWave(PopType type, PopKind kind, PopRun run, Transform source, int count, float rate, float height) {
            this.type = type;
            this.kind = kind;
            this.run = run;
            this.source = source;
            this.rate = rate;
            this.height = height;
            total = remain = count;
            done = 0;
            dtime = 1f / rate;
            ctime = 0f;
            // roadPoint steps on from this start with every pop.
            if (type == PopType.RoadCoins) {
                CoinMaster.cm.router.start(source);
            }
        }
        // Atomic: the whole wave at once; Norm: rate pops per second
        public void updateFrame() {
            if (remain == 0) {
                return;
            }
            ctime += Timing.dtime;
            // Norm example: rate 4 gives dtime 0.25; a 0.6 s frame makes ctime 0.6, pops twice and
            // carries 0.1 to the next frame.
            while (remain > 0 && (run == PopRun.Atomic || ctime >= dtime)) {
                // in an Atomic wave this drives ctime below zero, which the next newWave resets.
                ctime -= dtime;
                pop();
            }
        }
        private void pop() {
            Vector2 c = Random.insideUnitCircle.normalized;
            Vector3 side = new Vector3(c.x, 0f, c.y);
            bool road = type == PopType.RoadCoins;
            Vector3 at = (road ? roadPoint() : source.position + side * 0.5f) + Vector3.up * height;
            Vector3 push = road ? Vector3.zero : side * 100f + Vector3.up * 150f;
            bool popped = (type == PopType.CarGoods) ? popGood(at, push) : popCoin(at, push);
            if (popped) {
                Sounds.play(Sound.CoinSpawn01, Sound.CoinSpawn02, 1f, 5f);
            }
            // counted even when nothing popped, so a missing coin or good is skipped, not retried.
            done++;
            remain--;
        }
        private bool popCoin(Vector3 at, Vector3 push) {
            CoinLab lab = CoinMaster.cm.lab;
            CoinControl cc = CoinMaster.cm.pool.coins.take();
            if (cc == null) {
                return false;
            }
            // done 4 gives 4 % 3 = 1, a Silver coin.
            cc.start(kind == PopKind.Pattern ? lab.getCoin(pattern[done % pattern.Length]) : lab.getAnyCoin(), at, push);
            return true;
        }
        // a List wave takes each good's item out of the car's store
        private bool popGood(Vector3 at, Vector3 push) {
            Bons<GoodControl> goods = GoodMaster.gm.pool.goods;
            bool listed = kind == PopKind.List;
            // the car item is unloaded only once a free good is known to exist.
            if (goods.free.Count == 0 || (listed && !CarMaster.unloadItem(list.items[done]))) {
                return false;
            }
            goods.take().start(listed ? list.goods[done] : GoodMaster.gm.lab.getAnyGood(), at, push);
            return true;
        }
        // the router's vector steps along the roads ahead
        private Vector3 roadPoint() {
            RoadRouter rr = CoinMaster.cm.router;
            Transform vt = rr.vector.go.transform;
            // each call moves the vector 2.5 units along its forward before re-fitting it to the
            // road.
            vt.position += vt.forward * 2.5f;
            rr.findRoadsAhead(vt, CoinMaster.cm.mapper);
            rr.updateRoadNow(rr.roads.middle);
            return vt.position;
        }
    }

    // the items of a List wave and their goods
    [System.Serializable]
    public class PopList
    {
        /// <summary>
        /// parallel lists: goods[i] is the good for items[i].
        /// </summary>
        public List<ItemType> items = new List<ItemType>();
        public List<GoodControl> goods = new List<GoodControl>();

        public void reset() {
            items.Clear();
            goods.Clear();
        }
        public void add(ItemType type) {
            items.Add(type);
            goods.Add(GoodMaster.gm.lab.getGood(type));
        }
    }
}
