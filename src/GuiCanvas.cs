/*
 * Fades the game through full-screen quads. plane1's material color alpha and the master sound
 * volume fall together. Both planes can show a screenshot, and plane2 uses a gray or sepia
 * material. init must run first, since it creates the planes and the screenshot texture.
 */
using UnityEngine;
using System;

namespace TCar
{
[Serializable]
public class GuiCanvas
{
	public GameObject screen0;
    public GameObject screen1;
    public GameObject screen2;
    public Material fadeGray;
    public Material fadeSepia;
    [HideInInspector] public Camera mainCam;
    [HideInInspector] public Camera skyCam;
    [HideInInspector] public GuiCanvasPlane plane1;
    [HideInInspector] public GuiCanvasPlane plane2;

    private Texture2D screenTex;
    public float screenAlpha;
    public float screenVolume;

    public void init (Camera mainCamera, Camera skyCamera)
    {
        mainCam = mainCamera;
        skyCam = skyCamera;
        screen0.SetActive(false);
        screen1.SetActive(true);
        screen2.SetActive(true);
        screensRescale();
        fadeSetShader(FadeShader.Gray);
		plane1 = new GuiCanvasPlane(screen1, Screen.width,Screen.height);
        plane2 = new GuiCanvasPlane(screen2, Screen.width,Screen.height);
		// plane1 is drawn in front of plane2.
		plane1.ren.sortingOrder = -20;
		plane2.ren.sortingOrder = -21;
        showPlanes(0,0);
        // Starts fully opaque at full volume.
        fadeSet(1);
        screenTex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
    }
    private void screensRescale()
    {
        // 10 units high, width scaled by aspect: 1920x1080 gives 17.78.
        Vector3 s = new Vector3 (10f*Screen.width/Screen.height,10,1);
        screen1.transform.localScale = s;
        screen2.transform.localScale = s;
    }

    public void fadeSetShader (FadeShader fs)
    {
        if (fs == FadeShader.Gray) {
            screen2.GetComponent<MeshRenderer>().material = fadeGray;
        }
        if (fs == FadeShader.Sepia) {
            screen2.GetComponent<MeshRenderer>().material = fadeSepia;
        }
    }
    public void fadeSet (float val) 
    {
        screenAlpha = val;
        screenVolume = val;
        fadeApply();
    }
    public void fadeOut ()
    {
        float dt = Timing.dtime;
        // Alpha reaches 0 in about one second. Volume drops half as fast and never goes below 0.5,
        // so sound is halved rather than silenced.
        screenAlpha = Mathf.Clamp01(screenAlpha - dt*1f);
        screenVolume = Mathf.Clamp(screenVolume - dt*0.5f, 0.5f, 1f);
        fadeApply();
    }
    public bool fadedOut ()
    {
        return screenAlpha <= 0f;
    }
    private void fadeApply ()
    {
        Color fc = new Color(1,1,1, screenAlpha);
        plane1.ren.material.color = fc;
        Sounds.setMasterVolume(screenVolume);
    }
    public void showPlanes (int show1, int show2)
    {
        plane1.show(show1>0 ? true : false);
        plane2.show(show2>0 ? true : false);
    }

    public void loadScreenShot ()
    {
        // Copies the currently active render target into screenTex, and both planes then show that
        // texture.
        screenTex.ReadPixels( new Rect(0,0,Screen.width,Screen.height), 0, 0, false);
        screenTex.Apply(false);
        plane1.ren.material.mainTexture = screenTex;
        plane2.ren.material.mainTexture = screenTex;
    }

    public void setCameras (int enabled)
    {
        mainCam.enabled = enabled>0;
        skyCam.enabled = enabled>0;
    }
}



[Serializable]
public class GuiCanvasPlane
{
	public Texture2D tex;
	public GameObject quad;
    public MeshRenderer ren;

    public GuiCanvasPlane (GameObject quad, int width, int height)
    {
        this.quad = quad;
        ren = quad.GetComponent<MeshRenderer>();
    }
    public void show (bool show)
    {
        ren.enabled = show;
        ren.enabled = show;
    }
}

}
