using UnityEngine;

namespace TCar
{
    // On-screen log on "GamePage/Dialogs/Logger": its children are text lines, cleared at init.
    // No script writes to it, so updateFrame has nothing to show.
    public static class GuiLog
    {
        public static GameObject go;
        public static TextMesh[] lines;

        public static void init(GameObject logger)
        {
            go = logger;
            // Without includeInactive, inactive child lines are neither listed nor cleared; a
            // TextMesh on the logger itself is included.
            lines = logger.GetComponentsInChildren<TextMesh>();
            foreach (TextMesh tm in lines) tm.text = string.Empty;
        }

        public static void updateFrame()
        {
        }
    }
}
