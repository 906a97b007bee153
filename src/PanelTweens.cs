/*
 * Bundles four independent tweens for a panel: alpha, width, height and a fourth named iroll.
 */
using System;
using UnityEngine;
using TCar;

namespace TCar
{
[Serializable]
public class PanelTweens
{
   
    public PanelTween alpha =  new PanelTween();
    public PanelTween width =  new PanelTween();
    public PanelTween height =   new PanelTween();
    public PanelTween iroll =   new PanelTween();
}


}
