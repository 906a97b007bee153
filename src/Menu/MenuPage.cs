using System.Collections.Generic;
using UnityEngine;

namespace TCar.Menu {

public class MenuPage {
    public PageID pid;
    public Transform tm; // the page tree, null for pGame (the game itself)
    public MPages pages;
    public MBrowser browser;
    public MenuPage pBack; // the page that called this one
    public System.Action run; // the page's process()

    public int actions; // button actions waiting
    public int states; // buttons held down

    public List<MButton> buttons = new List<MButton>();
    public MButton bscreen = new MButton(); // a tap on no button
    public MButton bkey; // the button the Escape key works

    public void setup(PageID pid, MPages pages) {
        this.pid = pid;
        this.pages = pages;
        browser = MenuCon.browser;
        tm = MenuCon.o.transform.Find("p" + pid.ToString().Substring(1)); // iStart -> pStart
        addButton(bscreen.init(this, 0, MButtonKind.Screen, null));
    }

    public void addButton(MButton button) {
        buttons.Add(button);
    }

    public void adaptButtons() {
        for (int i = 0; i < buttons.Count; i++) buttons[i].index = i;
        applyChanges();
    }

    public void autoActions() {
        foreach (MButton b in buttons) {
            b.autoAction(MenuCon.pointerUp);
            b.actions.clear();
        }
        actions = 0;
    }

    public void applyChanges() {
        foreach (MButton b in buttons) b.applyChanges();
    }

    // put down buttons up when the page is left
    public void releaseButtons() {
        foreach (MButton b in buttons) if (b.states.down) b.setStateUp();
        applyChanges();
    }

    public MButton findButton(Transform t) {
        for (; t != null; t = t.parent) {
            foreach (MButton b in buttons) if (b.tm == t) return b;
        }
        return null;
    }

    // sounds as MButton.bonSound, 3 for the scrolls
    public void bsound(int sound) {
        if (sound == 1) Sounds.play(Sound.SwMenuPick1);
        if (sound == 2) Sounds.play(Sound.SwLightOff12);
        if (sound == 3) Sounds.play(Sound.SwMenuPick2);
    }
}

public class MBrowser {
    public MenuPage page; // the page shown, null out of the menu

    // show one page tree, hide the others
    public void callPage(MenuPage to) {
        if (page != null) page.releaseButtons();
        page = to;
        foreach (MenuPage p in MenuCon.pages.all) {
            if (p.tm != null) p.tm.gameObject.SetActive(p == to);
        }
    }

    public void callPage(MenuPage to, MenuPage from) {
        to.pBack = from;
        callPage(to);
    }
}
}
