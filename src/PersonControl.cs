/*
 * Sets up a person: it records the index, splits the full name at spaces into names, updates the
 * store and builds the person's chat book, whose content depends on the exact full name.
 */
using UnityEngine;
using System;

namespace TCar
{
public class PersonControl : ObjectControl
	{
	public  string 			 fullname;
	public  PersonSpecies    species;  
	public  string[] 		 names;
	public  AboutInfo        aboutInfo;

	public  Sprite			 faceSprite; 
	public  Sprite			 headSprite; 

	public  ChatBook		 cbook     = new ChatBook();
	public  StoreControl  	 store     = new StoreControl(); 
	
	//--------------------------
	public void init( int index )
		{
		this.index = index;

		names = fullname.Split( ' ' );

		store.update();

		// give person a chat book...
		ChatMaster.createBookFor( this );
		}
	}
}
