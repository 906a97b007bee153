/*
 * Builds a panel frame from nine patches found under the root's "Area" child as P1 to P9, and
 * fades them together. setAlphas passes one factor to each patch, and each patch scales its
 * sprites against the alpha those sprites had when loaded.
 */
using System;
using UnityEngine;
using TCar;

namespace TCar
{
[Serializable]
public class PanelArea
{
	public PanelPatch p1;
    public PanelPatch p2;
    public PanelPatch p3;
    public PanelPatch p4;
    public PanelPatch p5;
    public PanelPatch p6;
    public PanelPatch p7;
    public PanelPatch p8;
    public PanelPatch p9;

    /// <summary>
    /// Each patch is looked up by path relative to root, so the hierarchy must hold Area/P1 through
    /// Area/P9.
    /// </summary>
    public PanelArea( Transform root )
    {
    	string area = "Area";
	    p1 = new PanelPatch( ObjectLoader.loadGameObject( root, area+"/P1" ) );
	    p2 = new PanelPatch( ObjectLoader.loadGameObject( root, area+"/P2" ) );
	    p3 = new PanelPatch( ObjectLoader.loadGameObject( root, area+"/P3" ) );
	    p4 = new PanelPatch( ObjectLoader.loadGameObject( root, area+"/P4" ) );
	    p5 = new PanelPatch( ObjectLoader.loadGameObject( root, area+"/P5" ) );
	    p6 = new PanelPatch( ObjectLoader.loadGameObject( root, area+"/P6" ) );
	    p7 = new PanelPatch( ObjectLoader.loadGameObject( root, area+"/P7" ) );
	    p8 = new PanelPatch( ObjectLoader.loadGameObject( root, area+"/P8" ) );
	    p9 = new PanelPatch( ObjectLoader.loadGameObject( root, area+"/P9" ) );
    }

	// COSMETICS
    public void setAlphas( float a )
	{
	    p1.setAlpha(a);
	    p2.setAlpha(a);
	    p3.setAlpha(a);
	    p4.setAlpha(a);
	    p5.setAlpha(a);
	    p6.setAlpha(a);
	    p7.setAlpha(a);
	    p8.setAlpha(a);
	    p9.setAlpha(a);
	}
}


}
