/*
 * Chat bubbles. GuiBubble holds an activation level and shows or hides its object.
 * GuiBubbleSpeaker fills a fixed pool of text lines from the current ChatBook page and sizes its
 * head and area to the text. It places the lines and fades and types them in through tweens.
 * reloadLines must come before resize and placeLines, since both depend on lineCount and size.
 */
using UnityEngine;
using System;

namespace TCar {

[Serializable]
public class GuiBubble
{
    public int active;
    public GameObject go;
    public Transform root;

    public void init (GameObject go)
    {
        active = 0;
        this.go = go;
        this.root = go.transform;
    }
    public void activate (int a)
    {
        active = a;
        go.SetActive(a > 0 ? true : false);
    }
}

[Serializable]
public class GuiBubbleSpeaker : GuiBubble
{
    public Vector2 size;
    public int lineCount;
    public BubbleLine[] lines;
    public BubbleHead head;
    public BubbleArea9 area9;
    public BubbleTween blend;

    public GuiBubbleSpeaker (GameObject go)
    {
        init(go);
        initLines(root, "Lines");
        head = new BubbleHead(root, "Head");
        area9 = new BubbleArea9(root, "Area9");
        blend = new BubbleTween();
    }
    public void reloadLines (ChatBook cbook)
    {
        ChatPage page = cbook.getCurrentPage();
        page.assumeType(go, (page.type==ChatPageType.Story || page.type==ChatPageType.Question));
        lineCount = 0;
        foreach (string line in page.text)
            addLine(line);
        // Lines beyond the page text are hidden. addLine drops text once the pool is full.
        for (int j=0; j<lines.Length; j++) {
            lines[j].go.SetActive(j<lineCount);
        }
    }
    public void setAreaBlending (float va1, float va2, float speed, bool on)
    {
        blend.set(va1, va2, speed, on);
    }
    public void setLineTyping (float amount, float amdelta, float speed, bool on)
    {
        // Each later line starts amdelta further behind, so the lines type one after another. With
        // amount 0 and delta 0.7 they start at 0, -0.7 and -1.4.
        for (int i=0; i<lineCount; i++) {
            lines[i].tween.set(amount,1f,speed, on);
            amount -= amdelta;
        }
    }
    public void initLines (Transform root, string goname)
    {
        GameObject[] gos = ObjectLoader.loadGameObjects(root, goname);
        lines = new BubbleLine[gos.Length];
        for (int i=0; i<gos.Length; i++) {
            lines[i] = new BubbleLine(gos[i]);
        }
        lineCount = 0;
    }
    public float getLinesWidth ()
    {
        float w = 0;
        for (int i=0; i<lineCount; i++) {
            lines[i].updateWidth(ref w);
        }
        return w;
    }
    public void addLine (string text)
    {
        int index = lineCount;
        if (index < lines.Length) {
            lines[index].setText(text);
            lineCount++;
        }
    }
    public void animateAlphas (float dt)
    {
        if (blend.on) {
            blend.move2(dt);
            setAlphas(blend.value);
        }
    }
    public void animateTyping (float dt)
    {
        for (int i=0; i<lines.Length; i++) {
            lines[i].animateTyping(dt);
        }
    }
    public void setAlphas (float a)
    {
        // The head gets twice the area's alpha.
        head.setAlpha(a*2);
        area9.setAlphas(a);
        for (int i=0; i<lineCount; i++) {
            lines[i].setAlpha(a);
        }
    }
    public void resize ()
    {
        size.x = getLinesWidth() - 0.5f;
        // Three lines give 3*0.8-1.4 = 1.0. One line clamps to 0.
        size.y = Mathf.Clamp(lineCount*0.8f-1.4f,0,1000);
        head.setPosY(size.y*0.18f);
        area9.resize(size);
        area9.setPosX(headOffsetX());
    }
    public void placeLines ()
    {
        float linesDistY = 0.38f;
        float x = headOffsetX();
        float lineCorrectionx = 0f;
        // The first line starts at (lineCount-1)*0.38 and each next one sits 0.76 lower, so three
        // lines land at 0.76, 0 and -0.76. Each line is centered on x by subtracting half its
        // width.
        float y = Mathf.Clamp(lineCount*linesDistY-linesDistY, 0, 1000);
			for (int i=0; i<lineCount; i++) {
			lineCorrectionx = x - lines[i].getWidth() * 0.5f;
            lines[i].setPos(lineCorrectionx, y);
            y -= linesDistY*2;
        }
    }
    private float headOffsetX ()
    {
        // Depends on size.x, so resize must run before placeLines.
        return head.go.transform.localPosition.x - (size.x * 0.5f + 2.8f);
    }
}

} /* end namespace */
