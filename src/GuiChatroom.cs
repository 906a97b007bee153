/*
 * Runs a chat as a state machine over four bubbles. startChat loads the aimed person's ChatBook
 * and enters ChatStarts. Each flow* state does its setup once when flow.enters() is true, and
 * moves on when leaves() is true after leaveFlowState. browsePage(direction) picks the next page
 * and state. The states cycle PersonSpeaks, PlayerChooses, PlayerAnswers, then PersonSpeaks again,
 * until a final story page or escapeFromChat enters ChatEnds.
 */
using UnityEngine;

namespace TCar
{
public class GuiChatroom : MonoBehaviour
{
    // components:
	public GameObject bubbleSpeaker;
	public GameObject bubbleBrowser;
	public GameObject bubbleOptions;
	public GameObject bubbleAnswer;
    public GuiBubbleSpeaker speaker;
    public GuiBubbleBrowser browser;
    public GuiBubbleOptions options;
    public GuiBubbleAnswer answer;
    public int animate;
	public StateMaker<ChatFlow> flow = new StateMaker<ChatFlow>();

    // MODEL-STATE-VARS
	public ChatBook cbook;

    // INIT:
    public void init ()
    {
        speaker = new GuiBubbleSpeaker(bubbleSpeaker);
        browser = new GuiBubbleBrowser(bubbleBrowser);
        options = new GuiBubbleOptions(bubbleOptions);
        answer = new GuiBubbleAnswer(bubbleAnswer);
        animate = 0;
        activate(0,0,0,0);
        flow.log = false;
        enterFlowState(ChatFlow.Disabled);
    }

    // STARTUP/SHUTDOWN
    //------------------------------------------------------------
	public void startChat ()
	{
        animate = 0;
		cbook = PersonMaster.getAimPerson().cbook;
        enterFlowState(ChatFlow.ChatStarts);
	}

    // MAIN:
    public void updateFrame ()
    {
        // STATE-MACHINE:
        flow.method();
        // EXTRA ANIMATIONS:
        if (animate > 0)
        {
            animateBubbles();
        }
    }

	// FLOW-STATES-ACTIONS:
	//------------------------------------------------------------
	public void flowDisabled ()
	{
	}
	public void flowChatStarts ()
	{
        if (flow.enters())
        {
            animate = 1;
            activate(0,1,0,0);
            // Only the browser is shown; the chat always opens on the page named start.
            cbook.gotoPage("start", browser);
            enterFlowState(ChatFlow.PersonSpeaks);
        }
	}
	public void flowPersonSpeaks ()
	{
        if (flow.enters())
        {
            speaker.activate(1);
            speaker.reloadLines(cbook);
            // The area fades in from 0 to 1 at speed 2, and the lines type at 1.8, each 0.7 behind
            // the one before.
            speaker.setAreaBlending(0, 1, 2, true);
            speaker.setLineTyping(0, 0.7f, 1.8f, true);
            speaker.resize();
            speaker.placeLines();
		}
		if (flow.leaves()) {
			enterFlowState(ChatFlow.PlayerChooses);
		}
	}
	public void flowPlayerChooses ()
	{
        if (flow.enters())
        {
            options.activate(1);
            options.reloadButtons(cbook);
            options.resize();
            options.placeButtons();
        }
		if (flow.leaves()) {
            options.activate(0);
			enterFlowState(ChatFlow.PlayerAnswers);
		}
	}
	public void flowPlayerAnswers ()
	{
        if (flow.enters())
        {
            answer.activate(1);
            // Shows the text of the option stored by selectOption.
            answer.reloadLine(cbook, options.buttonSelected);
            answer.resize();
        }
		if (flow.leaves()) {
            answer.activate(0);
			enterFlowState(ChatFlow.PersonSpeaks);
		}
	}
	public void flowChatEnds ()
	{
        if (flow.enters())
        {
            animate = 0;
            activate(0,0,0,0);
            enterFlowState(ChatFlow.Disabled);
		}
	}

    // BUBBLE-ANIMATIONS:
    private void animateBubbles ()
    {
        // Extra animation runs only while the speaker bubble is shown.
        if (speaker.active > 0)
        {
            speaker.animateAlphas(Timing.dtime);
            speaker.animateTyping(Timing.dtime);
        }
    }
    private void activate (int aSpeak, int aBrowse, int aOption, int aAnswer)
    {
        speaker.activate(aSpeak);
        browser.activate(aBrowse);
        options.activate(aOption);
        answer.activate(aAnswer);
    }

    // COMMANDS/QUERIES:
    public void escapeFromChat ()
	{
		enterFlowState(ChatFlow.ChatEnds);
	}
	private void enterFlowState (ChatFlow state)
	{
		flow.setState(state, this);
		// Setting stateEnter makes the new state's enters() fire on its next step. This is how
		// entering PersonSpeaks again reloads the bubble for a new page.
		flow.stateEnter = true;
	}
	public void leaveFlowState ()
	{
		flow.stateLeave = true;
	}
	public void selectOption (int oid)
	{
		options.buttonSelected = oid;
	}
	public void browsePage (int direction)
	{
		ChatPage page = cbook.getCurrentPage();
        // Refreshes stateC before the checks below read it.
        flow.updateValues();
		if (direction > 0)
		{
			if (flow.stateC == ChatFlow.PersonSpeaks) 
			{
				// Forward from PersonSpeaks: a mid-story page advances and speaks again, a final
				// page ends the chat, and a question page moves on to PlayerChooses.
				if (page.isStoryNotEnd()) {
					cbook.gotoPage (page.next, browser);
                    enterFlowState(ChatFlow.PersonSpeaks);
				} 
				if (page.isStoryFinal()) {
					enterFlowState(ChatFlow.ChatEnds);
				}
				if (page.isQuestion()) {
					leaveFlowState();
				}
			}
			if (flow.stateC == ChatFlow.PlayerChooses && page.isQuestion()) {
				leaveFlowState();
			} 
			if (flow.stateC == ChatFlow.PlayerAnswers && page.isQuestion()) {
				int b = options.buttonSelected;
				// Follows the chosen option's next page, and PersonSpeaks then speaks it.
				cbook.gotoPage (page.options[b].next, browser);
				leaveFlowState();
			}
		} 
		// Going back only works while the person speaks, on story-follow or question pages.
		if (direction < 0)
		{
			if (flow.stateC == ChatFlow.PersonSpeaks) {
				if (page.isStoryFollow()) {
					cbook.gotoPage (page.prev, browser);
                    enterFlowState(ChatFlow.PersonSpeaks);
				}
				if (page.isQuestion()) {
					cbook.gotoPage (page.prev, browser);
                    enterFlowState(ChatFlow.PersonSpeaks);
				}
			}
		}
	}
    
} /* end main class */
} /* end namespace */
