using System.Collections.Generic;
using UnityEngine;

namespace TCar
{
    // pool of coins or goods: every item is in free or in used
    public class Bons<T> where T : class
    {
        public Transform transform;
        public T[] items;
        public LinkedList<T> free = new LinkedList<T>();
        public LinkedListNode<T> node;

        private LinkedList<T> inUse = new LinkedList<T>();
        private List<LinkedListNode<T>> freed = new List<LinkedListNode<T>>();

        // nodes freed while the pool walks used (node = node.Next) leave it at the next look
        public LinkedList<T> used {
            get {
                foreach (LinkedListNode<T> n in freed) {
                    inUse.Remove(n);
                }
                freed.Clear();
                return inUse;
            }
        }

        public void init(Transform tm, int size) {
            transform = tm;
            items = new T[size];
        }
        /// <summary>
        /// Call once per index; each item starts free.
        /// </summary>
        public void fill(int index, T item) {
            items[index] = item;
            free.AddLast(item);
        }
        public T take() {
            if (free.Count == 0) {
                return null;
            }
            T item = free.First.Value;
            free.RemoveFirst();
            // Goes through the used getter, so pending removals are flushed before appending.
            used.AddLast(item);
            return item;
        }
        public void freeOne(T item) {
            // Not unlinked from inUse at once, so a walk over used keeps a valid Next. The item is
            // free to take immediately.
            freed.Add(inUse.Find(item));
            free.AddLast(item);
        }
    }

    // the body of a coin or good (as BodyKinetics for cars) and its turning child
    [System.Serializable]
    public class BonKinetics : BodyKinetics
    {
        public Transform child;

        public void init(GameObject root, GameObject child) {
            init(root);
            this.child = child.transform;
        }
    }
}
