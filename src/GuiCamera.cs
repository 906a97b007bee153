using UnityEngine;

namespace TCar
{
/**
 *  Deal with 'OnPreStop' and 'OnPostStart' OnGui() event hooks in runtime-scene.
 */
public class GuiCamera : MonoBehaviour
{
    /// <summary>
    /// Stop hooks run before this camera renders, start hooks after it.
    /// </summary>
    public void OnPreRender()
    {
        if (Sim.stateChanges) Sim.onStateStopping();
    }
    public void OnPostRender()
    {
        if (Sim.stateChanges) Sim.onStateStarting();
    }
}
}
