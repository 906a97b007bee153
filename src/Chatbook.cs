/*
 * Builds and browses dialogue for each person. A ChatBook is a list of pages whose ids equal their
 * list positions. Each ChatPage holds lines of text, links to its neighbours and answer options
 * that lead to other pages. ChatMaster fills a book for a given person and turns answer values
 * into button text. gotoPage moves a browser by recording the current page id and handing the page
 * over so the browser can redraw its buttons.
 */
using System.Collections.Generic;
using UnityEngine;



namespace TCar
{
public class PersonChatbook : MonoBehaviour
	{
	}




[System.Serializable] 
public class ChatBook
	{
	public int pid;
	public List<ChatPage> pages;
	/// <summary>
	/// Shared by all books and set from configuration through ChatMaster.init.
	/// </summary>
	public static bool debug;

	//----------------------	
	public ChatBook()
		{
		pages = new List<ChatPage>();
		clear();
		}

	public void clear()
		{
		pid = 0;
		pages.Clear();
		}


	//----------------------	
	public void gotoPage( string pageName, GuiBubbleBrowser browser )
		{
		// Only the name "start" is recognised, and it opens page 0; any other name leaves the
		// current page unchanged.
		if( pageName == "start" )
			gotoPage( pages[ 0 ], browser );
		}

	public void gotoPage( ChatPage page, GuiBubbleBrowser browser )
		{
		if( page == null )
			{
			Debug.LogError( "ChatBook.gotoPage() Non-existing page (null) called!" );
			return;
			}

		// getCurrentPage uses pid as a list index, which matches because addPage gives each page
		// its list position as its id.
		pid = page.pid;
		browser.updateButtons( page );
		
		// set current book page 
		// update browser buttons
		}


	//----------------------
	public ChatPage addPage( ChatPageType ptype )
		{
		// The id is the current count, so the first page is 0, and ids stay equal to list indices
		// as long as pages are only appended or the whole list is cleared.
		ChatPage cp = new ChatPage( pages.Count, ptype );
		pages.Add( cp );
		return cp;
		}


	public ChatPage getCurrentPage( )
		{
		return pages[ pid ];
		}


	public void addText( int pi, string t )
		{
		pages[ pi ].text.Add( t );
		}
	}




public class ChatPage
	{
	public int 			pid;
	public ChatPage 	next;
	public ChatPage  	prev;
	public ChatPagePos 	pos;
	public ChatPageType type;
	public List<string> 	text;
	public List<ChatOption> options;
		
	//--------
	public ChatPage( int pid, ChatPageType pageType )
		{
		this.pid = pid;
		next = null;
		prev = null;
		pos  = ChatPagePos.None; 
		type = pageType;
		text = new List<string>( );
		options = new List<ChatOption>( );
		}

	//--------

	public void addText( string t )
		{
		text.Add( t );
		}


	/// <summary>
	/// The position follows which neighbours exist: no previous page gives Top, both give Mid, and
	/// no next page gives End. With neither, pos keeps its earlier value, which is None for a new
	/// page.
	/// </summary>
	public void setLinks( ChatPage prePage, ChatPage nexPage )
		{
		next = nexPage;
		prev = prePage;

		if( prev == null && next != null ) pos = ChatPagePos.Top;
		if( prev != null && next != null ) pos = ChatPagePos.Mid;
		if( prev != null && next == null ) pos = ChatPagePos.End;
		}


	public void addOption( ChatAnswer ca, ChatPage nexPage )
		{
		// Option ids count up from 0 in the order options are added.
		ChatOption co = new ChatOption( options.Count, ca, nexPage ); 
		options.Add( co );
		}




	//------- For Check & Debug ---------

	public bool assumeType( GameObject go, bool ok )
		{
		// Logs an error naming the object when the caller's type check failed, and passes the
		// result through so it can wrap a condition inline.
		if( !ok ) Debug.LogError( go.name + ": ChatPage has unexpected type !" ); 
		return ok;
		}

	public bool isStoryFirst()
		{
		return checkDebug( type == ChatPageType.Story && pos == ChatPagePos.Top, "isStoryFirst" );
		}
	
	public bool isStoryFinal()
		{
		return checkDebug( type == ChatPageType.Story && pos == ChatPagePos.End, "isStoryFinal" );
		}

	public bool isStoryFollow()
		{
		// Matches any story page except the first, including Mid and End pages and pages whose
		// position is still None.
		return checkDebug( type == ChatPageType.Story && pos != ChatPagePos.Top, "isStoryFollow" );
		}
	
	public bool isStoryNotEnd()
		{
		return checkDebug( type == ChatPageType.Story && pos != ChatPagePos.End, "isStoryNotEnd" );
		}

	public bool isQuestion()
		{
		return checkDebug( type == ChatPageType.Question, "isQuestion" );
		}


	private bool checkDebug( bool condition, string ctext )
		{
		// Logs only when the check passes, so debug output lists which predicates matched.
		if( condition && ChatBook.debug )
			Debug.Log( "ChatPage: " + ctext );
		return condition;
		}
	}




public class ChatOption
	{
	public int oid;
	public ChatPage next;
	public ChatAnswer answer;

	//--------

	public ChatOption( int oid, ChatAnswer answer, ChatPage nexPage )
		{
		this.oid = oid;
		next = nexPage;
		this.answer = answer;
		}
	}




public class ChatMaster
	{
	// from input config 
	public static void init( int debug )
		{
		// Any positive config value turns debug logging on; zero or a negative value turns it off.
		ChatBook.debug = ( debug > 0 );
		}


	public static string getAnswerText( ChatAnswer ca )
		{
		if( ca == ChatAnswer.Yes				) return "Yes.";
		if( ca == ChatAnswer.No					) return "No Thanks.";
		if( ca == ChatAnswer.SorryNeedToGo		) return "Sorry I need to go... repair bicycle.";
		if( ca == ChatAnswer.IWillHelpYou		) return "Surely I will help you !";
		if( ca == ChatAnswer.IAcceptThis		) return "I accept your offer";
		if( ca == ChatAnswer.Thanks				) return "Thanks a lot";
		if( ca == ChatAnswer.PleaseGoOn		) return "Please go on... I'm listening";
		if( ca == ChatAnswer.ImAllEars		) return "I'm all ears";
		if( ca == ChatAnswer.IAgree				) return "I fully agree with you.";
		if( ca == ChatAnswer.DontWorry			) return "Don't worry, time will fix this.";
		if( ca == ChatAnswer.WhyNot				) return "Why not ?";
		if( ca == ChatAnswer.SureWhyNot			) return "Sure, why not !)";
		if( ca == ChatAnswer.IUnderstand			) return "I Understand.";
		if( ca == ChatAnswer.Ok				) return "Ok.";
		if( ca == ChatAnswer.Sorry				) return "Sorry for you";
		if( ca == ChatAnswer.WillBeBack			) return "I will be back soon";

		// Answers not listed above are shown as a placeholder.
		return "---";
		}


	// creates chatbook for a person
	public static void createBookFor( PersonControl pson )
		{
		// The book is cleared first, so a person without a scripted dialogue ends up with an empty
		// book.
		pson.cbook.clear();

		// Only one exact full name gets pages; the comparison is sensitive to case and spacing.
		if( pson.fullname == "Mick Driver" )
			{
			ChatPage p0 = pson.cbook.addPage( ChatPageType.Story );
			ChatPage p1 = pson.cbook.addPage( ChatPageType.Story );
			ChatPage p2 = pson.cbook.addPage( ChatPageType.Question );
			ChatPage p3 = pson.cbook.addPage( ChatPageType.Story );
			ChatPage p4 = pson.cbook.addPage( ChatPageType.Story ); 

			// The links give p0 Top, p1 to p3 Mid and p4 End, so the predicates see one five-page
			// story with a question in the middle.
			p0.setLinks( null, p1 );
			p0.addText( "Hya Buddy, I'm Mick Driver" );
			p0.addText( "and carry a big wish with me, " ); 
			p0.addText( "but very afraid to ask. Really, I" );
			p0.addText( "should tell you more about me first..." );

			p1.setLinks( p0, p2 );
			p1.addText( "I hope you are sitting comfortable -" );
			p1.addText( "- ready to hear my Story ?" );
			p1.addText( "Ok... it all began in 1975, when I" );
			p1.addText( "went to my first Woodstock concert..." ); 
			p1.addText( "but wait !..." );

			p2.setLinks( p1, p3 );
			p2.addText( "Sorry Pal, I've been an awful host!" );
			p2.addText( "- Would you like something to drink?" );
			// Every answer leads to p3, so the choice changes only the button pressed, not the
			// path.
			p2.addOption( ChatAnswer.Yes, p3 );
			p2.addOption( ChatAnswer.No, p3 );
			p2.addOption( ChatAnswer.Thanks, p3 );
			p2.addOption( ChatAnswer.SorryNeedToGo, p3 );

			p3.setLinks( p2, p4 ); 
			p3.addText( "Dude I like your attitude... Enjoy!" );
			p3.addText( "Before we begin, SORRY a milion times" );
			p3.addText( "again, but could you excuse me..." );
			p3.addText( "for, like TEN minutes ??" );

			p4.setLinks( p3, null );
			p4.addText( "Cause I have something in the STOVE," );
			p4.addText( "almost BURNING - will be right back...!" ); 
			}
	
		}
	}
}
