/*
 * Holds two steering input devices, a pair of slides and a wheel, plus the main and GUI cameras
 * used to map screen touches into GUI space. init hands each device a scene path under
 * GamePage/Controls. The cameras are static and set by give, so give must run before toGuiPos.
 * SteerSlides switches between one-slide and two-slide layouts by linking each slide's axes to
 * speed or turn.
 */
using UnityEngine;
namespace TCar{
    // <Car steering devices: slides, wheel, etc>
    public class CarSteering : MonoBehaviour {
        public SteerDevice device;
        public SteerSlides slides;
        public SteerWheel  wheel;
        
        // <Main & GUI cameras that this object uses>
        public static Camera mainCam;
        /// <summary>
        /// Static, so every CarSteering instance shares the cameras last passed to give.
        /// </summary>
        public static Camera guiCam;

        // <Initialize steering device>
        public void init(float wrange1, float wscale1, float wappearTime){
            slides.init(this, "GamePage/Controls/SteerSlides");
            wheel.init(this, "GamePage/Controls/SteerWheel", wrange1, wscale1, 
                wappearTime
            );
        }
        
        // <Give main and GUI cameras>
        public void give(Camera mainCam, Camera guiCam){
            CarSteering.mainCam = mainCam;
            CarSteering.guiCam = guiCam;
        }

        // <Return a gui world position that matches the given screen one>
        public Vector3 toGuiPos(Vector3 spos){
            // Screen position to viewport 0..1 on the main camera, then to a world point 1 unit in
            // front of the GUI camera. For example, the screen centre maps to the centre of the
            // GUI view.
            Vector3 vpos = mainCam.ScreenToViewportPoint(spos);
            vpos.z = 1;
            return guiCam.ViewportToWorldPoint(vpos);
        }
    }

    [System.Serializable]
    public class SteerSlides {
        public bool centerBoxes;
        public bool dragBoxes;
        public bool resetBoxes;
        public SteerSlide ss1;
        public SteerSlide ss2;
        
        public void init(CarSteering cs, string pathGo){
            ss1.init(cs, 1, 1.2f,  0.9f, pathGo + "/Slide1");
            ss2.init(cs, 2, 0.2f,  1.2f, pathGo + "/Slide2");
        }
        
        /// <summary>
        /// Layout 1 puts speed and turn on slide 1 alone; layout 2 puts turn on slide 1 and speed
        /// on slide 2. Any other value only clears the axes and leaves each slide's active state as
        /// it was.
        /// </summary>
        public void loadConfiguration(int f){
            clearSlides();
            if(f == 1){
                ss1.setActive(true);
                ss2.setActive(false);
                ss1.connectAxes(SteerLink.Speed, SteerLink.Turn);
                ss2.connectAxes(SteerLink.None, SteerLink.None);
            }
            if(f == 2){
                ss1.setActive(true);
                ss2.setActive(true);
                ss1.connectAxes(SteerLink.None, SteerLink.Turn);
                ss2.connectAxes(SteerLink.Speed, SteerLink.None);
            }
        }
        
        public void updateState(CarControl cc, CarActions ca){
            ss1.updateState(cc, ca, ca.sboxH, ca.nav2);
            ss2.updateState(cc, ca, ca.sboxV, ca.nav1);
        }
        
        public void addActions(CarControl cc){
            ss1.addActions(cc);
            ss2.addActions(cc);
        }
        
        void clearSlides(){
            ss1.clearAxes();
            ss2.clearAxes();
        }
    }

    [System.Serializable]
    public class SteerRect {
        public GameObject go;
        public Vector3  org;
        public Vector2  rad;
    }

    [System.Serializable]
    public class SteerAxis {
        public bool on;
        public GameObject go;
        public SteerIcon line0;
        public SteerIcon line1;
        public SteerIcon line2;
        public SteerLink link;

        public void init(GameObject boxGo, string axisName){
            // Clears before lookup. A missing axis child logs an error and leaves go and the line
            // objects as they were.
            clear();
            Transform axisTr = boxGo.transform.Find(axisName);
            if(axisTr == null){ 
                Debug.LogError(
                    "CarSteering.SteerAxis.init() Missing GO: " + axisName
                ); 
            }
            if(axisTr != null){
                go = axisTr.gameObject;
                line0.go = axisTr.Find("Line0").gameObject;
                line1.go = axisTr.Find("Line1").gameObject;
                line2.go = axisTr.Find("Line2").gameObject;
            }
        }

        // <Clear this object's state>
        public void clear(){
            on = false;
            link = SteerLink.None;
        }
    }
}
