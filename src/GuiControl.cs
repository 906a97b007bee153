/*
 * Builds the speech-bubble interface from child GameObjects: an options bubble whose buttons come
 * from a fixed pool, an answer bubble whose line types itself out, and a browser bubble with page
 * buttons. Each frame is made of sprite patches that are placed and scaled around a content
 * rectangle. Fading multiplies each renderer's starting alpha by a factor. GuiControl starts the
 * static masters and turns mouse or touch pointers into counters on CarActions by raycasting
 * tagged GUI colliders. It also drives a hand drag gesture on gismo objects and refreshes the icon
 * sprites each frame, while GuiAdapter shifts edge items to suit the screen's aspect ratio.
 */
using UnityEngine;

namespace TCar
{

    /// <summary>
    /// Keeps a fixed pool of buttons found under "Buttons"; buttonCount is how many of them, from
    /// index 0, are in use, and only those are measured, placed, resized and faded.
    /// </summary>
    [System.Serializable]
    public class GuiBubbleOptions : GuiBubble
    {
        public Vector2 size;
        public int buttonCount;
        public int buttonSelected;//0
        public BubbleButton[] buttons;
        public BubbleArea9 area9;

        //ctor
        public GuiBubbleOptions(GameObject go)
        {
            // Runs before the lines below, which look up their children under the base's root.
            init(go);
            initButtons(root, "Buttons");
            area9 = new BubbleArea9(root, "Area9");
        }

        public void initButtons(Transform root, string goname)
        {
            // The pool's size is fixed here; addButton fills slots but never grows the array.
            GameObject[] ogos = ObjectLoader.loadGameObjects(root, goname);
            buttons = new BubbleButton[ogos.Length];
            for (int i = 0; i < ogos.Length; i++)
            {
                buttons[i] = new BubbleButton(ogos[i]);
            }
            // No slot is in use until addButton or reloadButtons fills one.
            buttonCount = 0;
        }


        /// <summary>
        /// Returns the widest text among the used buttons, not their sum, because updateWidth keeps
        /// a running maximum; for widths 2.1 and 3.4 it returns 3.4, and with no used buttons it
        /// returns 0.
        /// </summary>
        public float getButtonsWidth()
        {
            float width = 0.0F;
            for (int i = 0; i < buttonCount; i++)
            {
                buttons[i].updateWidth(ref width);
            }
            return width;
        }


        /// <summary>
        /// Fills the next free slot; once all slots are used, the text is dropped without notice,
        /// so a pool of 4 with 4 used ignores a fifth call.
        /// </summary>
        public void addButton(string text)
        {
            int si = buttonCount;
            if (si < buttons.Length)
            {
                buttons[si].setText(text);
                buttonCount++;
            }
        }


        /// <summary>
        /// Rebuilds the used buttons from the current chat page: the count is reset, one button is
        /// filled per option in order, and options beyond the pool size are lost.
        /// </summary>
        public void reloadButtons(ChatBook cbook)
        {
            ChatPage cpage = cbook.getCurrentPage();
            cpage.assumeType(go, cpage.type == ChatPageType.Question);
            buttonCount = 0;
            foreach (ChatOption option in cpage.options)
            {
                string ans = ChatMaster.getAnswerText(option.answer);
                addButton(ans);
            }
            // Runs over the whole pool, not just the used part, so buttons left over from a longer
            // earlier page are hidden.
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].go.SetActive(i < buttonCount);
            }
        }


        /// <summary>
        /// Stacks the used buttons one unit apart, centred on y = 0, top to bottom in option order.
        /// </summary>
        public void placeButtons()
        {
            float inter = 0.5F;
            // Start height is count*0.5 - 0.5, clamped at 0; for 3 buttons it gives 1.0, 0.0,
            // -1.0, and a single button sits at 0.
            float py = Mathf.Clamp(buttonCount * inter - inter, 0.0F, 1000.0F);
            for (int i = 0; i < buttonCount; i++)
            {
                buttons[i].setPos(0.0F, py);
                py -= inter * 2.0F;
            }
        }


        public void resize()
        {
            // Reads text renderer bounds, so button texts must be set before resize is called.
            size.x = getButtonsWidth();
            // Height is count - 1.4, clamped at 0: 3 buttons give 1.6, and 1 button gives -0.4,
            // which becomes 0.
            size.y = Mathf.Clamp(buttonCount * 1.0F - 1.4F, 0.0F, 1000.0F);
            area9.resize(size);
            for (int i = 0; i < buttonCount; i++)
            {
                buttons[i].resize();
            }
        }


        /// <summary>
        /// Fades only the used buttons; the Area9 frame is not touched here.
        /// </summary>
        public void setAlphas(float alpha)
        {
            for (int i = 0; i < buttonCount; i++)
            {
                buttons[i].setAlpha(alpha);
            }
        }
    }



    /// <summary>
    /// Shows one chosen answer on the line under "Line/l1", framed by a six-patch area that has no
    /// middle row.
    /// </summary>
    [System.Serializable]
    public class GuiBubbleAnswer : GuiBubble
    {
        public Vector2 size;
        public BubbleLine line;
        public BubbleArea6 area6;

        public GuiBubbleAnswer(GameObject go)
        {
            init(go);
            line = new BubbleLine(ObjectLoader.loadGameObject(root, "Line/l1"));
            area6 = new BubbleArea6(root, "Area6");
        }

        /// <summary>
        /// oid must be a valid index into the current page's options.
        /// </summary>
        public void reloadLine(ChatBook cbook, int oid)
        {
            ChatPage cpage = cbook.getCurrentPage();
            cpage.assumeType(go, cpage.type == ChatPageType.Question);
            string ans = ChatMaster.getAnswerText(cpage.options[oid].answer);
            // Shows only the part of the text given by the line's tween; with the tween at 1, as
            // it starts, that is the whole answer.
            line.setText(ans);
            line.go.SetActive(true);
        }

        public void resize()
        {
            // getWidth measures the full text even while typing shows less of it, so the frame is
            // sized for the whole answer from the start.
            size.x = line.getWidth();
            // A height of 0 puts the top and bottom rows at ±0.5, so they meet in the middle with
            // no gap.
            size.y = 0.0F;
            area6.resize(size);
        }
    }


    /// <summary>
    /// Page-navigation buttons for browsing a story.
    /// </summary>
    [System.Serializable]
    public class GuiBubbleBrowser : GuiBubble
    {
        public BubbleButton bonLeft;
        public BubbleButton bonRight;
        public BubbleButton bonEnd;

        public GuiBubbleBrowser(GameObject go)
        {
            init(go);
            bonLeft = new BubbleButton(ObjectLoader.loadGameObject(root, "Left"));
            bonRight = new BubbleButton(ObjectLoader.loadGameObject(root, "Right"));
            bonEnd = new BubbleButton(ObjectLoader.loadGameObject(root, "End"));
        }


        /// <summary>
        /// Left is hidden on the first page; on the final page Right is hidden and End is shown, so
        /// exactly one of Right and End is active.
        /// </summary>
        public void updateButtons(ChatPage cpage)
        {
            bonLeft.go.SetActive(!cpage.isStoryFirst());

            bonRight.go.SetActive(!cpage.isStoryFinal());

            bonEnd.go.SetActive(cpage.isStoryFinal());
        }

    }





    /// <summary>
    /// A frame of a top row (p1, p2, p3) and a bottom row (p7, p8, p9) around the content, plus a
    /// PushOn object whose collider covers the frame; all are found under goname relative to root.
    /// </summary>
    [System.Serializable]
    public class BubbleArea6 : BubbleComponent
    {
        public BubblePushon pushon;
        public BubblePatch p1;
        public BubblePatch p2;
        public BubblePatch p3;

        public BubblePatch p7;
        public BubblePatch p8;
        public BubblePatch p9;

        //constructor
        public BubbleArea6(Transform root, string goname)
        {
            init(root, goname);
            pushon = new BubblePushon(root, goname + "/PushOn");
            p1 = new BubblePatch(root, goname + "/p1");
            p2 = new BubblePatch(root, goname + "/p2");
            p3 = new BubblePatch(root, goname + "/p3");
            p7 = new BubblePatch(root, goname + "/p7");
            p8 = new BubblePatch(root, goname + "/p8");
            p9 = new BubblePatch(root, goname + "/p9");
        }


        public void setAlphas(float alpha)
        {
            p1.setAlpha(alpha);
            p2.setAlpha(alpha);
            p3.setAlpha(alpha);
            p7.setAlpha(alpha);
            p8.setAlpha(alpha);
            p9.setAlpha(alpha);
        }


        public void resize(Vector2 size)
        {
            float width = size.x;
            // Corner patches are 1 unit wide, so their centres sit half a unit outside the content
            // edge; for width 4, tx is 2.5, and a corner spans 2 to 3 while the top edge p2 spans
            // -2 to 2.
            float tx = width * 0.5F + 0.5F;

            float height = size.y;
            float ty = height * 0.5F + 0.5F;

            p1.setRect(-tx, +ty, 1.0F, 1.0F);
            p2.setRect(0.0F, +ty, width, 1.0F);
            p3.setRect(+tx, +ty, 1.0F, 1.0F);

            p7.setRect(-tx, -ty, 1.0F, 1.0F);
            p8.setRect(0.0F, -ty, width, 1.0F);
            p9.setRect(+tx, -ty, 1.0F, 1.0F);

            // Covers the content plus a one-unit border on every side, which is the full outer
            // size of the frame.
            pushon.setRect(0.0F, 0.0F, width + 2.0F, height + 2.0F);
        }
    }







    /// <summary>
    /// The same frame as BubbleArea6, with a middle row (p4, p5, p6) added so the content area can
    /// have height.
    /// </summary>
    [System.Serializable]
    public class BubbleArea9 : BubbleComponent
    {
        public BubblePushon pushon;
        public BubblePatch p1;
        public BubblePatch p2;
        public BubblePatch p3;

        public BubblePatch p4;
        public BubblePatch p5;
        public BubblePatch p6;

        public BubblePatch p7;
        public BubblePatch p8;
        public BubblePatch p9;

        //constructor
        public BubbleArea9(Transform root, string goname)
        {
            init(root, goname);
            pushon = new BubblePushon(root, goname + "/PushOn");
            p1 = new BubblePatch(root, goname + "/p1");
            p2 = new BubblePatch(root, goname + "/p2");
            p3 = new BubblePatch(root, goname + "/p3");
            p4 = new BubblePatch(root, goname + "/p4");
            p5 = new BubblePatch(root, goname + "/p5");
            p6 = new BubblePatch(root, goname + "/p6");
            p7 = new BubblePatch(root, goname + "/p7");
            p8 = new BubblePatch(root, goname + "/p8");
            p9 = new BubblePatch(root, goname + "/p9");
        }


        public void setAlphas(float alpha)
        {
            p1.setAlpha(alpha);
            p2.setAlpha(alpha);
            p3.setAlpha(alpha);
            p4.setAlpha(alpha);
            p5.setAlpha(alpha);
            p6.setAlpha(alpha);
            p7.setAlpha(alpha);
            p8.setAlpha(alpha);
            p9.setAlpha(alpha);
        }


        /// <summary>
        /// For width 3 and height 1.6: tx is 2.0 and ty is 1.3; p5 spans y -0.8 to 0.8, and the top
        /// row, one unit tall and centred at 1.3, starts exactly at 0.8, so the rows meet without
        /// overlap.
        /// </summary>
        public void resize(Vector2 size)
        {
            float width = size.x;
            float tx = width * 0.5F + 0.5F;

            float height = size.y;
            float ty = height * 0.5F + 0.5F;

            p1.setRect(-tx, +ty, 1.0F, 1.0F);
            p2.setRect(0.0F, +ty, width, 1.0F);
            p3.setRect(+tx, +ty, 1.0F, 1.0F);

            p4.setRect(-tx, 0.0F, 1.0F, height);
            p5.setRect(0.0F, 0.0F, width, height);
            p6.setRect(+tx, 0.0F, 1.0F, height);

            p7.setRect(-tx, -ty, 1.0F, 1.0F);
            p8.setRect(0.0F, -ty, width, 1.0F);
            p9.setRect(+tx, -ty, 1.0F, 1.0F);

            pushon.setRect(0.0F, 0.0F, width + 2.0F, height + 2.0F);
        }
    }



    /// <summary>
    /// Holds the BoxCollider on the frame's PushOn object; the area scales this object through
    /// setRect.
    /// </summary>
    [System.Serializable]
    public class BubblePushon : BubbleComponent
    {
        public BoxCollider boxC;

        //constructor
        public BubblePushon(Transform root, string goname)
        {
            init(root, goname);
            boxC = go.GetComponent<BoxCollider>();
        }
    }



    /// <summary>
    /// A button built around an existing GameObject rather than through init, so "Text" and the
    /// patches p1 to p9 are looked up under the button itself.
    /// </summary>
    [System.Serializable]
    public class BubbleButton : BubbleComponent
    {
        public CapsuleCollider capsC;
        public TextMesh tmesh;
        public Color color;
        public string text;
        public BubblePatch p1;
        public BubblePatch p2;
        public BubblePatch p3;
        public BubblePatch p7;
        public BubblePatch p8;
        public BubblePatch p9;

        //constructor
        public BubbleButton(GameObject go)
        {
            this.go = go;
            capsC = go.GetComponent<CapsuleCollider>();
            GameObject tgo = ObjectLoader.loadGameObject(go.transform, "Text");
            tmesh = tgo.GetComponent<TextMesh>();
            // The starting text colour is kept so that setAlpha scales from it and not from an
            // already faded value; repeated fades do not compound.
            color = tmesh.color;

            p1 = new BubblePatch(go.transform, "p1");
            p2 = new BubblePatch(go.transform, "p2");
            p3 = new BubblePatch(go.transform, "p3");
            p7 = new BubblePatch(go.transform, "p7");
            p8 = new BubblePatch(go.transform, "p8");
            p9 = new BubblePatch(go.transform, "p9");
        }


        public void setText(string text)
        {
            this.text = text;
            tmesh.text = text;
        }


        /// <summary>
        /// Sizes the end caps and edges from the text's rendered width, measured from world-space
        /// bounds.
        /// </summary>
        public void resize()
        {
            float width = tmesh.GetComponent<Renderer>().bounds.size.x;

            float height = 0.4F;

            float ax = width;
            // End caps are 0.5 wide, so their centres sit 0.25 outside the text; for a text 2
            // wide, tx is 1.25 and each cap spans 1.0 to 1.5.
            float tx = ax * 0.5F + 0.25F;

            float ay = height;
            // ty is 0.16, so the two rows, each 0.4 tall, span -0.36 to 0.04 and -0.04 to 0.36 and
            // overlap by 0.08 around the centre.
            float ty = ay * 0.4F;

            p1.setRect(-tx, +ty, 0.5F, 0.4F);
            p2.setRect(0.0F, +ty, ax, 0.4F);
            p3.setRect(+tx, +ty, 0.5F, 0.4F);

            p7.setRect(-tx, -ty, 0.5F, 0.4F);
            p8.setRect(0.0F, -ty, ax, 0.4F);
            p9.setRect(+tx, -ty, 0.5F, 0.4F);

            // For a text 2 wide, the capsule height becomes 3.
            capsC.height = width + 1.0F;
        }


        public void setAlpha(float alpha)
        {
            p1.setAlpha(alpha);
            p2.setAlpha(alpha);
            p3.setAlpha(alpha);
            p7.setAlpha(alpha);
            p8.setAlpha(alpha);
            p9.setAlpha(alpha);

            Color tc = tmesh.color;
            // Keeps the current RGB but sets alpha from the stored starting alpha times the
            // factor.
            tmesh.color = new Color(tc.r, tc.g, tc.b, color.a * alpha);
        }


        /// <summary>
        /// Raises width to this text's rendered width if that is larger; callers start from 0 to
        /// get a maximum.
        /// </summary>
        public void updateWidth(ref float width)
        {
            width = Mathf.Max(width, tmesh.GetComponent<Renderer>().bounds.size.x);
        }
    }


    /// <summary>
    /// Two sprites, "Symbol" and its child "Symbol/shadow", faded together from their starting
    /// alphas.
    /// </summary>
    [System.Serializable]
    public class BubbleHead : BubbleComponent
    {
        public GameObject sym0;
        public GameObject sym1;

        public SpriteRenderer sren0;
        public SpriteRenderer sren1;

        public Color color0;
        public Color color1;


        //constructor
        public BubbleHead(Transform root, string goname)
        {
            init(root, goname);

            sym1 = ObjectLoader.loadGameObject(go.transform, "Symbol");
            sym0 = ObjectLoader.loadGameObject(go.transform, "Symbol/shadow");

            sren1 = sym1.GetComponent<SpriteRenderer>();
            color1 = sren1.color;

            sren0 = sym0.GetComponent<SpriteRenderer>();
            color0 = sren0.color;
        }


        public void setAlpha(float alpha)
        {
            Color c0 = sren0.color;
            sren0.color = new Color(c0.r, c0.g, c0.b, color0.a * alpha);

            Color c1 = sren1.color;
            sren1.color = new Color(c1.r, c1.g, c1.b, color1.a * alpha);
        }

    }


    /// <summary>
    /// A text line drawn twice, by the TextMesh on the object and by one on its child "shadow";
    /// text holds the full string while both meshes show a prefix of it set by the tween.
    /// </summary>
    [System.Serializable]
    public class BubbleLine : BubbleComponent
    {
        public TextMesh tmesh0;
        public TextMesh tmesh1;

        public Color color0;
        public Color color1;

        public string text;
        public BubbleTween tween = new BubbleTween();

        public BubbleLine(GameObject go)
        {
            this.go = go;

            // The object must have a child named "shadow", or Find returns null and this line
            // throws.
            GameObject tgo0 = go.transform.Find("shadow").gameObject;
            tmesh0 = tgo0.GetComponent<TextMesh>();

            tmesh1 = go.GetComponent<TextMesh>();

            color0 = tmesh0.color;
            color1 = tmesh1.color;

            // The tween starts at 1, aims at 1 and is off, so text shows in full until someone
            // restarts the tween.
            tween.set(1.0F, 1.0F, 1.0F, false);
        }


        public void setAlpha(float alpha)
        {
            Color c0 = tmesh0.color;
            tmesh0.color = new Color(c0.r, c0.g, c0.b, color0.a * alpha);

            Color c1 = tmesh1.color;
            tmesh1.color = new Color(c1.r, c1.g, c1.b, color1.a * alpha);
        }


        public void updateWidth(ref float width)
        {
            width = Mathf.Max(width, getWidth());
        }


        /// <summary>
        /// Puts the full text into the shadow mesh just long enough to read its renderer width,
        /// then copies back what the main mesh shows, so both meshes keep their visible prefix.
        /// </summary>
        public float getWidth()
        {
            tmesh0.text = text;
            float width = tmesh0.GetComponent<Renderer>().bounds.size.x;
            tmesh0.text = tmesh1.text;
            return width;
        }


        public void setText(string t)
        {
            text = t;
            showText();
        }


        public void showText()
        {
            // The prefix length is the text length times the tween value clamped to 0..1,
            // truncated; 10 characters at 0.35 gives 3, and the clamp keeps Substring in range if
            // the value leaves that span.
            int tlen = (int)(text.Length * Mathf.Clamp01(tween.value));
            string txin = text.Substring(0, tlen);
            tmesh0.text = txin;
            tmesh1.text = txin;
        }


        /// <summary>
        /// Advances the tween only while it is on; move2 turns it off on reaching its aim, and
        /// showText still runs on that call, so the last step shows the final prefix.
        /// </summary>
        public void animateTyping(float dt)
        {
            if (tween.on)
            {
                tween.move2(dt);
                showText();
            }
        }
    }


    /// <summary>
    /// A single sprite patch; its starting colour is kept as the reference for fading.
    /// </summary>
    [System.Serializable]
    public class BubblePatch : BubbleComponent
    {
        public SpriteRenderer sren;
        public Color color;

        //constructor
        public BubblePatch(Transform root, string goname)
        {
            init(root, goname);
            sren = go.GetComponent<SpriteRenderer>();
            color = sren.color;
        }

        public void setAlpha(float alpha)
        {
            Color c = sren.color;
            sren.color = new Color(c.r, c.g, c.b, color.a * alpha);
        }
    }


    /// <summary>
    /// Base of every bubble part; go is set either by init through the loader or directly by a
    /// subclass constructor, and every setter below needs it to be set.
    /// </summary>
    [System.Serializable]
    public class BubbleComponent
    {
        public GameObject go;

        //constructor
        public BubbleComponent()
        {
        }

        public void init(Transform root, string goname)
        {
            go = ObjectLoader.loadGameObject(root, goname);
        }

        public void setPosX(float px)
        {
            go.transform.localPosition = new Vector3(px, go.transform.localPosition.y, go.transform.localPosition.z);
        }


        public void setPosY(float py)
        {
            go.transform.localPosition = new Vector3(go.transform.localPosition.x, py, go.transform.localPosition.z);
        }


        public void setPos(float px, float py)
        {
            go.transform.localPosition = new Vector3(px, py, go.transform.localPosition.z);
        }


        public void setScale(float sx, float sy)
        {
            go.transform.localScale = new Vector3(sx, sy, go.transform.localScale.z);
        }


        /// <summary>
        /// Sets position and scale together and keeps the existing z of both, so patch layering in
        /// depth is left unchanged.
        /// </summary>
        public void setRect(float px, float py, float sx, float sy)
        {
            go.transform.localPosition = new Vector3(px, py, go.transform.localPosition.z);
            go.transform.localScale = new Vector3(sx, sy, go.transform.localScale.z);
        }
    }


    /// <summary>
    /// Moves value linearly from start toward aim by speed*dt per step; Mathf.MoveTowards never
    /// steps past aim.
    /// </summary>
    [System.Serializable]
    public class BubbleTween
    {
        public bool on;
        public float value;
        public float start;
        public float aim;
        public float speed;

        //constructor
        public BubbleTween()
        {

        }

        /// <summary>
        /// start is recorded so that reached can tell which direction the value moves in.
        /// </summary>
        public void set(float v1, float v2, float speed, bool on)
        {
            this.on = on;
            value = v1;
            start = v1;
            aim = v2;
            this.speed = speed;
        }

        /// <summary>
        /// Unlike move2, this never switches the tween off.
        /// </summary>
        public void move(float dt)
        {
            value = Mathf.MoveTowards(value, aim, speed * dt);
        }

        public void move2(float dt)
        {
            value = Mathf.MoveTowards(value, aim, speed * dt);
            if (reached())
            {
                on = false;
            }
        }

        /// <summary>
        /// Treats start == aim as rising, so such a tween counts as reached as soon as value &gt;=
        /// aim; start 1, aim 0, value 0.2 is not yet reached.
        /// </summary>
        public bool reached()
        {
            if (start <= aim)
            {
                return value >= aim;
            }
            else
            {
                return value <= aim;
            }
        }
    }



    //--------------------------------------------------------------------------





    public class GuiControl : MonoBehaviour
    {
        //-- fields -----------------------------------------------

        public Camera guiCamera;
        /// <summary>
        /// mainCamera and skyCamera are handed to the canvas in init; guiCamera is only used to
        /// turn screen points into rays.
        /// </summary>
        public Camera mainCamera;
        public Camera skyCamera;

        /// <summary>
        /// Set to -1, 1, 1 by init; changeMask overwrites each one only with a non-zero argument,
        /// so 0 means "leave as is".
        /// </summary>
        public int sideAimer;
        public int sideUppers;
        public int sideControls;

        public GuiMover mover;
        public GuiCanvas canvas;
        public GuiItems items;
        public GuiSprites sprites;
        public GuiIcons icons;
        public GuiBorders borders;
        public GuiTachometer tachometer;
        public GuiFuelometer fuelometer;
        public GuiHealth health;
        public GuiFrames frames;
        public GuiAdapter adapt;

        GuiDialogs gd;
        GuiAiming gaim;

        /// <summary>
        /// Set in Awake; before that it is null, and if several instances wake, the last one is
        /// kept.
        /// </summary>
        public static GuiControl o;

        /// <summary>
        /// Each raycaster is reused for every pointer, so its hit and collider are overwritten by
        /// the next cast.
        /// </summary>
        GuiRaycaster rayGui = new GuiRaycaster();
        GuiRaycaster rayGismo = new GuiRaycaster();


        #region Unity Behavior

        public GuiControl()
        {
        }


        private void Awake()
        {
            o = this;
        }

        #endregion






        //- interface ------------------------------------------

        // 1. global interface

        public void init()
        {
            // GuiDialogs and GuiAiming are looked up on this same GameObject and must exist there;
            // gaim is needed for gaim.init at the end of this method.
            gd = GetComponent<GuiDialogs>();
            gaim = GetComponent<GuiAiming>();

            sideAimer = -1;
            sideUppers = 1;
            sideControls = 1;

            // The adapter moves items from their current positions, so calling init a second time
            // would shift them again.
            adapt.itemsToScreenRatio();
            frames.reset();
            ObjectMaster.init();
            HomeMaster.init();
            PersonMaster.init();

            CarMaster.init();
            ChatMaster.init(0);
            ItemMaster.init();
            MissionMaster.init();
            StoreControl.init();
            IconMaster.init();
            ShellMaster.init();
            TreeMaster.init();
            canvas.init(mainCamera, skyCamera);
            gaim.init();
            health.init();
        }


        /// <summary>
        /// Kept separate from init; it hands this controller to the mover.
        /// </summary>
        public void initMover()
        {
            mover.init(this);
        }


        /// <summary>
        /// A zero argument leaves that side unchanged; the mover is restarted with the raw
        /// arguments, zeros included, whenever uppers or controls is non-zero.
        /// </summary>
        public void changeMask(int aimer, int uppers, int controls)
        {
            if (aimer != 0)
            {
                sideAimer = aimer;
            }
            if (uppers != 0)
            {
                sideUppers = uppers;
            }
            if (controls != 0)
            {
                sideControls = controls;
            }
            if (aimer != 0)
            {
                // Passes whether aimer is negative to the pointer's hide.
                gaim.pointer.hide(aimer < 0);
            }
            if ((uppers != 0) | (controls != 0))
            {
                mover.start(controls, uppers);
            }
        }


        /// <summary>
        /// While Sim.pausing is set, only the mover keeps updating, so aiming, icons, gauges and
        /// health freeze.
        /// </summary>
        public void updateFrame(CarActions ca, GameCar myCar)
        {
            if (!Sim.pausing)
            {
                //aiming pointer animation
                gaim.updateFrame();

                //get actions and show them
                updateIcons(ca, myCar.cc);

                updateIconAimState(myCar);

                //tachometer and fuelometer
                tachometer.updateInGui(myCar.cc);
                fuelometer.updateToGui(myCar.cc);

                //health
                health.updateToGui(myCar.cc);
            }

            //everything else
            mover.update();
        }


        /// <summary>
        /// Adds this frame's pointer input to the given actions; nothing is read while the dialog
        /// book is anything but Closed.
        /// </summary>
        public void updateInputs(CarActions actions)
        {
            //don't process when dialog being browsed
            if (gd.book.state != DiaBook.Closed)
            {
                return;
            }

            //read input pointers
            // not in mobile: mouse (3 bits), no hand
            // in mobile: touches (3 bits/touch) and maybe hand

            bool touchSupport = GameSetup.Controls.touchSupport;

            if (!touchSupport)
            {
                // The mouse path handles one pointer, the left button, with press, hold and
                // release read separately.
                bool pdf = Input.GetMouseButtonDown(0);
                bool p = Input.GetMouseButton(0);
                bool pup = Input.GetMouseButtonUp(0);
                Vector3 mpos = Input.mousePosition;
                addInputs_ofOnePointer(actions, pdf, p, pup, mpos);
            }

            if (touchSupport)
            {
                // At most the first two touches are read; any further fingers are ignored.
                int np = Mathf.Clamp(Input.touchCount, 0, 2);
                for (int i = 0; i < np; i++)
                {
                    Touch t = Input.touches[i];
                    // Each touch phase maps to at most one of press, hold and release, so a touch
                    // that begins this frame is not counted as held until a later frame.
                    bool pdf = (t.phase == TouchPhase.Began);
                    bool p = (t.phase == TouchPhase.Moved) | (t.phase == TouchPhase.Stationary);
                    bool pup = (t.phase == TouchPhase.Ended) | (t.phase == TouchPhase.Canceled);
                    Vector3 mpos = t.position;
                    addInputs_ofOnePointer(actions, pdf, p, pup, mpos);
                }
            }
        }


        // aux method, refactoring
        private void addInputs_ofOnePointer(CarActions actions, bool down, bool hold, bool rels, Vector3 spos)
        {
            // Pointers that are not pressed, held or released are skipped; otherwise one ray is
            // cast from the GUI camera up to 2 units on the GUI layer, and the tag of the collider
            // it hits decides which action counters grow; counts add up across pointers, so two
            // fingers on one icon give 2.
            if (!(down | hold | rels))
            {
                return;
            }

            Ray rayGui1 = guiCamera.ScreenPointToRay(spos);
            // Hand handling runs when the chooser is already active or when the hand icon is
            // pressed in this call.
            bool hand = gaim.chooser.isActive();

            rayGui.cast(rayGui1, 2.0F, LayerMasks.onlyGui);
            if (rayGui.hit)
            {
                //get all possible gui objects at this ray
                bool guiA = rayGui.c.CompareTag("IconA");
                bool guiN = rayGui.c.CompareTag("IconN");
                bool guiL = rayGui.c.CompareTag("IconL");
                bool guiR = rayGui.c.CompareTag("IconR");
                bool guiC = rayGui.c.CompareTag("IconC");
                bool guiD = rayGui.c.CompareTag("IconD");
                bool guiE = rayGui.c.CompareTag("IconE");
                bool guiT = rayGui.c.CompareTag("IconT");
                bool guiV = rayGui.c.CompareTag("IconV");

                bool guiNav1 = rayGui.c.CompareTag("IconNav1");
                bool guiNav2 = rayGui.c.CompareTag("IconNav2");

                bool guiDial = rayGui.c.CompareTag("IconDial");
                bool guiHand = rayGui.c.CompareTag("IconHand");

                bool guiLeft = rayGui.c.CompareTag("IconLeft");
                bool guiRight = rayGui.c.CompareTag("IconRight");
                bool guiUp = rayGui.c.CompareTag("IconUp");
                bool guiDown = rayGui.c.CompareTag("IconDown");
                bool guiMenu = rayGui.c.CompareTag("IconMenu");
                bool guiTop = rayGui.c.CompareTag("IconTop");

                bool guiPause = rayGui.c.CompareTag("IconP");
                bool guiA1 = rayGui.c.CompareTag("Icon1");
                bool guiA2 = rayGui.c.CompareTag("Icon2");
                bool guiA3 = rayGui.c.CompareTag("Icon3");
                bool guiA4 = rayGui.c.CompareTag("Icon4");

                bool boxh = rayGui.c.CompareTag("SteerBoxH");
                bool boxv = rayGui.c.CompareTag("SteerBoxV");



                // A press adds to the down counter of the key tied to the tag.
                if (down)
                {
                    if (guiA)
                    {
                        actions.keyA.down += 1;
                    }
                    if (guiN)
                    {
                        actions.keyN.down += 1;
                    }
                    if (guiL)
                    {
                        actions.keyL.down += 1;
                    }
                    if (guiR)
                    {
                        actions.keyR.down += 1;
                    }
                    if (guiC)
                    {
                        actions.keyC.down += 1;
                    }
                    if (guiD)
                    {
                        actions.keyD.down += 1;
                    }
                    if (guiE)
                    {
                        actions.keyE.down += 1;
                    }
                    if (guiT)
                    {
                        actions.keyT.down += 1;
                    }
                    if (guiV)
                    {
                        actions.keyV.down += 1;
                    }

                    if (guiLeft)
                    {
                        actions.arrowL.down += 1;
                    }
                    if (guiRight)
                    {
                        actions.arrowR.down += 1;
                    }
                    if (guiUp)
                    {
                        actions.arrowU.down += 1;
                    }
                    if (guiDown)
                    {
                        actions.arrowD.down += 1;
                    }
                    if (guiMenu)
                    {
                        actions.keyEsc.down += 1;
                    }
                    if (guiTop)
                    {
                        actions.keyTop.down += 1;
                    }
                    if (guiPause)
                    {
                        actions.keyPause.down += 1;
                    }
                    if (guiA1)
                    {
                        actions.keyA1.down += 1;
                    }
                    if (guiA2)
                    {
                        actions.keyA2.down += 1;
                    }
                    if (guiA3)
                    {
                        actions.keyA3.down += 1;
                    }
                    if (guiA4)
                    {
                        actions.keyA4.down += 1;
                    }

                    // Nav and steer-box presses also record the screen position; with two pointers
                    // on the same control, the later one's position is kept.
                    if (guiNav1)
                    {
                        actions.nav1.down += 1;
                        actions.nav1.spos = spos;
                    }
                    if (guiNav2)
                    {
                        actions.nav2.down += 1;
                        actions.nav2.spos = spos;
                    }

                    if (boxh)
                    {
                        actions.sboxH.down += 1;
                        actions.sboxH.spos = spos;
                    }
                    if (boxv)
                    {
                        actions.sboxV.down += 1;
                        actions.sboxV.spos = spos;
                    }

                    // dial pressed
                    if (guiDial)
                    {
                        // A dialog starts only when the selected object is a Home or a Car; other
                        // object types do nothing.
                        bool withOfferAids = gaim.goal.active;
                        bool hasMyCarControl = (CarMaster.caim.pos == CarAimPos.isMe);

                        if (ObjectMaster.selector.oi.otype == ObjectType.Home)
                        {
                            gd.startDialog(ObjectType.Home, icons.dial.go, withOfferAids, hasMyCarControl);
                        }
                        if (ObjectMaster.selector.oi.otype == ObjectType.Car)
                        {
                            gd.startDialog(ObjectType.Car, icons.dial.go, withOfferAids, hasMyCarControl);
                        }
                    }

                    // hand
                    if (guiHand)
                    {
                        hand = true;
                    }
                }




                // Holding adds to hold counters for keys, but the arrow icons add to down again,
                // so updateIcons keeps an arrow lit for as long as it is held.
                if (hold)
                {
                    if (guiA)
                    {
                        actions.keyA.hold += 1;
                    }
                    if (guiN)
                    {
                        actions.keyN.hold += 1;
                    }
                    if (guiL)
                    {
                        actions.keyL.hold += 1;
                    }
                    if (guiR)
                    {
                        actions.keyR.hold += 1;
                    }
                    if (guiC)
                    {
                        actions.keyC.hold += 1;
                    }
                    if (guiD)
                    {
                        actions.keyD.hold += 1;
                    }
                    if (guiE)
                    {
                        actions.keyE.hold += 1;
                    }
                    if (guiT)
                    {
                        actions.keyT.hold += 1;
                    }
                    if (guiV)
                    {
                        actions.keyV.hold += 1;
                    }

                    // arrows
                    if (guiLeft)
                    {
                        actions.arrowL.down += 1;
                    }
                    if (guiRight)
                    {
                        actions.arrowR.down += 1;
                    }
                    if (guiUp)
                    {
                        actions.arrowU.down += 1;
                    }
                    if (guiDown)
                    {
                        actions.arrowD.down += 1;
                    }

                    if (guiNav1)
                    {
                        actions.nav1.hold += 1;
                        actions.nav1.spos = spos;
                    }
                    if (guiNav2)
                    {
                        actions.nav2.hold += 1;
                        actions.nav2.spos = spos;
                    }

                    if (boxh)
                    {
                        actions.sboxH.hold += 1;
                        actions.sboxH.spos = spos;
                    }
                    if (boxv)
                    {
                        actions.sboxV.hold += 1;
                        actions.sboxV.spos = spos;
                    }
                }


                // A release is counted only for the V icon.
                if (rels)
                {
                    // V
                    if (guiV)
                    {
                        actions.keyV.up += 1;
                    }
                }
            }



            // The gismo ray reuses the GUI ray but reaches 10 units on the gismo layer; without a
            // hit, the chooser's gismoClear is used, and a hit object without GismoInfo yields
            // null.
            if (hand)
            {
                GismoInfo gg = gaim.chooser.gismoClear;
                rayGismo.cast(rayGui1, 10.0F, LayerMasks.onlyGismo);
                if (rayGismo.hit)
                {
                    gg = rayGismo.c.gameObject.GetComponent<GismoInfo>();
                }

                if (down)
                {
                    onHandEvent(HandEvent.Pick, gg, spos);
                }

                if (hold)
                {
                    onHandEvent(HandEvent.Drag, gg, spos);
                }

                if (rels)
                {
                    onHandEvent(HandEvent.Drop, gg, spos);
                }

                // Apply is sent after every pick, drag or drop in the same call, and also when
                // none of them happened.
                onHandEvent(HandEvent.Apply, gg, spos);
            }
        }




        /// <summary>
        /// Runs one hand step: Pick swaps the hand icon for the grab icon and stores its place,
        /// Drag moves the grab icon under the pointer, Drop swaps back and restores it, and Apply
        /// asks the chooser to act on the events gathered.
        /// </summary>
        private void onHandEvent(HandEvent he, GismoInfo gi, Vector3 spos)
        {
            if (he == HandEvent.Pick)
            {
                gaim.chooser.setHandEvent(HandEvent.Pick, gi);
                icons.hand.sym.enabled = false;
                icons.ghand.sym.enabled = true;
                // The starting position is kept so that Drop can put the grab icon back.
                icons.ghand.home = icons.ghand.go.transform.localPosition;
            }

            if (he == HandEvent.Drag)
            {
                gaim.chooser.setHandEvent(HandEvent.Drag, gi);
                // Maps pixels to local units where the screen height is 10 units and the centre is
                // 0; on 1920x1080 a point at (1440, 540) gives about (4.44, 0).
                float fact = 10.0F / Screen.height;
                float px = (spos.x - Screen.width * 0.5F) * fact;
                float py = (spos.y - Screen.height * 0.5F) * fact;
                float pz = icons.ghand.home.z;
                icons.ghand.go.transform.localPosition = new Vector3(px, py, pz);
            }

            if (he == HandEvent.Drop)
            {
                gaim.chooser.setHandEvent(HandEvent.Drop, gi);
                icons.hand.sym.enabled = true;
                icons.ghand.sym.enabled = false;
                icons.ghand.go.transform.localPosition = icons.ghand.home;
            }

            if (he == HandEvent.Apply)
            {
                gaim.chooser.applyEvents();
            }
        }


        /// <summary>
        /// Arrow sprites show full white while their down counter is positive and white at 0.4
        /// alpha otherwise; rings show while a key is held or, for E, A and L, while the engine,
        /// cruise or headlights are on.
        /// </summary>
        private void updateIcons(CarActions ca, CarControl cc)
        {
            Color ch0 = new Color(1.0F, 1.0F, 1.0F, 0.4F);
            Color ch1 = new Color(1.0F, 1.0F, 1.0F, 1.0F);

            sprites.arrowLt.color = ca.arrowL.down > 0 ? ch1 : ch0;
            sprites.arrowRt.color = ca.arrowR.down > 0 ? ch1 : ch0;
            sprites.arrowUp.color = ca.arrowU.down > 0 ? ch1 : ch0;
            sprites.arrowDn.color = ca.arrowD.down > 0 ? ch1 : ch0;

            sprites.ringC.enabled = ca.keyC.hold > 0;
            sprites.ringD.enabled = ca.keyD.hold > 0;
            sprites.ringE.enabled = ca.keyE.hold > 0 | cc.devs.engine.isOn;
            sprites.ringN.enabled = ca.keyN.hold > 0;
            sprites.ringT.enabled = ca.keyT.hold > 0;
            sprites.ringV.enabled = ca.keyV.hold > 0;
            sprites.ringA.enabled = ca.keyA.hold > 0 | cc.devs.autoCruise;
            sprites.ringL.enabled = ca.keyL.hold > 0 | cc.devs.lights.headLightOn;
            sprites.ringR.enabled = ca.keyR.hold > 0;

            sprites.ringLt.enabled = ca.arrowL.down > 0;
            sprites.ringRt.enabled = ca.arrowR.down > 0;
            sprites.ringUp.enabled = ca.arrowU.down > 0;
            sprites.ringDn.enabled = ca.arrowD.down > 0;
        }


        /// <summary>
        /// The enters and leaves flags are cleared on reading, so each one triggers a single
        /// activate call, with 1 for entering and 0 for leaving.
        /// </summary>
        private void updateIconAimState(GameCar myCar)
        {
            if (CarMaster.caim.enters)
            {
                CarMaster.caim.enters = false;
                gaim.goal.activate(1);
            }

            if (CarMaster.caim.leaves)
            {
                CarMaster.caim.leaves = false;
                gaim.goal.activate(0);
            }

            if (gaim.goal.active)
            {
                gaim.goal.animateIcons(myCar);
            }
        }
    }







    /// <summary>
    /// Moves the listed items horizontally to suit the screen's aspect ratio.
    /// </summary>
    [System.Serializable]
    public class GuiAdapter
    {
        public GameObject[] items;

        public GuiAdapter()
        {

        }

        public void itemsToScreenRatio()
        {
            // screen ratio
            float ratio = (1.0F * Screen.width) / Screen.height;
            // aux is 0 at 16:9; at 4:3 it is 8.9 * (1 - 0.75) = 2.225, moving items inward, and at
            // wider ratios it turns negative, moving them outward.
            float aux = (8.9F * (1.0F - ((ratio * 9.0F) / 16.0F)));

            for (int i = 0; i < items.Length; i++)
            {
                Vector3 tp = items[i].transform.localPosition;
                // Each item moves toward or away from the centre by aux; Mathf.Sign returns 1 for
                // 0, so an item at x = 0 moves as if it were on the right.
                items[i].transform.localPosition = new Vector3(tp.x - Mathf.Sign(tp.x) * aux, tp.y, tp.z);
            }
        }
    }
}
