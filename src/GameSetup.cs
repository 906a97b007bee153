/*
 * Static fields grouped by area hold the game's global settings, readable anywhere without an
 * instance; MenuCon, for one, reads Controls.touchSupport to choose between touch and mouse input.
 */
namespace TCar
{
    // Settings chosen at start (GameControl.setGame*, detectPlatform) and changed by the setup page.
    public static class GameSetup
    {
        public static class Basics
        {
            public static Platform platform;
        }

        public static class Grafix
        {
            public static int shaderLevel;
            public static bool useShadowSprites;
            public static bool useGroundDecoration;
        }

        public static class Controls
        {
            public static bool touchSupport;
            public static int fingersUsed = 1;
        }

        public static class Audio
        {
            public static bool disabled;
        }
    }
}
