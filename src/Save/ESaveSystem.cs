/*
 * Game types use distinct single-bit values with None as zero, so they can combine bitwise.
 */
namespace TCar.Save
{
    public enum GameType
    {
        None  = 0,
        New   = 1,
        Saved = 2,
        Fresh = 4,
        Empty = 8
    }
}
