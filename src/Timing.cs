using UnityEngine;

namespace TCar
{
    // Frame clock of the scripts. Sim stops the world by not updating it and sets the scale to 0,
    // but dialogs, blooms, chat, the score and the pause fade still animate with dtime in a pause,
    // so the scale only records Sim's state; dtime is the engine's frame delta, slowed only by
    // Time.timeScale (CarBreaker's slow motion).
    public static class Timing
    {
        public static float dtime;      // seconds of the last frame
        public static float ctime;      // seconds since init, the sum of dtime
        public static float scale;      // 1 running, 0 paused (Sim)

        public static void init()
        {
            dtime = 0f;
            ctime = 0f;
            scale = 1f;
        }

        public static void updateFrame()
        {
            // Call once per frame; a second call in the same frame adds that delta to ctime twice.
            dtime = Time.deltaTime;
            ctime += dtime;
        }

        /// <summary>
        /// Engine time that ignores Time.timeScale, so it runs ahead of ctime during slow motion.
        /// </summary>
        public static float getTime()
        {
            return Time.unscaledTime;
        }

        public static float getDeltaTime()
        {
            return dtime;
        }

        public static void setTimeScale(float s)
        {
            scale = s;
        }
    }
}
