/*
 * Field-less serializable mission classes and a one-value species enum.
 */
namespace TCar
{
    public enum PersonSpecies { Human }

    [System.Serializable]
    public class MissionTimes { }

    [System.Serializable]
    public class MissionValues { }
}
