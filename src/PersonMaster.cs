/*
 * Static list of PersonControl objects taken from the children of GameCon+"Persons", plus one
 * aimed person written by setAimPerson and read by getAimPerson.
 */
using System.Collections.Generic;

using UnityEngine;


namespace TCar
{
	public class PersonMaster
	{
		public static List<PersonControl> pcons = new List<PersonControl>();

		private static PersonControl pcon;

		public PersonMaster()
		{
		}

		public static void init()
		{
			inloadPersons();
		}

		public static PersonControl getAimPerson()
		{
			return pcon;
		}

		public static void setAimPerson(PersonControl pc)
		{
			pcon = pc;
		}

		private static void inloadPersons()
		{
			int i = 0;
			Transform root = ObjectLoader.findTransform(GamePath.GameCon + "Persons");
			foreach(Transform tr in root)
			{	PersonControl pcon = tr.GetComponent<PersonControl>();
				if(pcon != null)
				{	pcon.init(i++);
					pcons.Add(pcon);
				}
			}
		}
	}
}
