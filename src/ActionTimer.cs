namespace TCar
{
    // Interval timer on Timing.ctime: set(interval), reset() starts it, timeout() once the interval passed.
    public class ActionTimer
    {
        public float interval;
        public float start;

        public void set(float interval)
        {
            this.interval = interval;
            // Changing the interval also restarts the timer from the current time.
            reset();
        }

        public void reset()
        {
            start = Timing.ctime;
        }

        public bool timeout()
        {
            // An interval of zero or less times out at once.
            return Timing.ctime >= start + interval;
        }
    }
}
