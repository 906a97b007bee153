namespace TCar
{
    // One-shot signal: set() raises it, use() reads and lowers it.
    public class bSemaphore
    {
        public bool on;

        public void set()
        {
            on = true;
        }

        public void clear()
        {
            on = false;
        }

        public bool use()
        {
            return use(ref on);
        }

        /// <summary>
        /// Only the first read after set() gives true; later reads give false.
        /// </summary>
        public static bool use(ref bool flag)
        {
            bool was = flag;
            flag = false;
            return was;
        }
    }
}
