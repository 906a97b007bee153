using System.Collections.Generic;
using TCar;
using UnityEngine;

namespace TCar
{
public class HomeControl : ObjectControl
{
	public ObjectInfo		oi;							// location and title
	public PersonControl[]	persons;					// persons known who is owner
	public int				protectLevel;				// protection value
	public int				maintainPercent;			// maintainance value
	public string[]			protectCosts;				// possible costs
	public string[]			maintainCosts;				// possible costs
	public HomeProtection	protect;					// object
	public HomeMaintenance	maintain;					// object
	public float			sizeFactor;					// from city
	public float			totalValue;					// money

	public string			titleText;
	public AboutInfo		aboutInfo;
	public Sprite			homeSprite;

	// functions

	public void init(int index)
	{
		// init internals
		this.index = index;
		protect = new HomeProtection(this);
		maintain = new HomeMaintenance(this);

		// apply costs from setup
		protect.copyCosts(protectCosts);
		maintain.copyCosts(maintainCosts);
	}

	public void startup()
	{
		// The ref writes the clamped value back into the serialized field.
		protect.setLevel(ref protectLevel);
		maintain.setPercent(ref maintainPercent);
	}

	/// <summary>
	/// Copies stored values only. The protect and maintain objects pick them up on the next startup
	/// call.
	/// </summary>
	public void	import(Save.SaveHome o)
	{
		protectLevel = o.protectLevel;
		maintainPercent = o.maintainPercent;
		sizeFactor = o.sizeFactor;
		totalValue = o.totalValue;
	}

	// play support

	public float getLevelLeapCosts(PanelType type)
	{
		// Any other panel type costs 0.
		float costs = 0f;

		if(type == PanelType.Protect) costs = protect.getLevelLeapCosts();
		if(type == PanelType.Maintain) costs = maintain.getLevelLeapCosts();

		return costs;
	}
};

// a house description
[System.Serializable]
public class AboutInfo
{
	public string[]			lines;
};


// a home level description
[System.Serializable]
public class LevelInfo
{
	public float			price; 				// happens one time
	public float			percent;			// constant income
	public float			pscale;				// diminishing on value factor
}

// a home property description
[System.Serializable]
public class HomeProperty
{
	public int				level;											
	public int				percent;										// income percent

	public HomeSelect		select;											// selected level
	public LevelInfo[]		levelInfo;										// available levels info

	protected HomeControl	hc;

	/// <summary>
	/// Every property always has exactly four levels.
	/// </summary>
	public HomeProperty()
	{
	 	select = new HomeSelect(this);
		levelInfo = new LevelInfo[4];

		for(int i=0;i<4;i++)
		{
			levelInfo[i] = new LevelInfo();
		}
	}

	/// <summary>
	/// Each entry is "price,percent,pscale", for example "100,25,0.5", which gives price 100,
	/// percent 25 and pscale 0.5. Invariant culture keeps '.' as the decimal mark in any locale.
	/// Fewer than four entries or three fields throws.
	/// </summary>
	public void copyCosts(string[] costs)
	{
		for(int i=0;i<4;i++)
		{
			string[] cost = costs[i].Split(new char[] { ',' });
			levelInfo[i].price = float.Parse(cost[0], System.Globalization.CultureInfo.InvariantCulture);
			levelInfo[i].percent = float.Parse(cost[1], System.Globalization.CultureInfo.InvariantCulture);
			levelInfo[i].pscale = float.Parse(cost[2], System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public float getLevelPercent()
	{
		return levelInfo[select.level].percent;
	}

	// same for all types

	protected void acceptLevel()
	{
		level = select.level;
		// The table percent is truncated to an int.
		percent = (int)levelInfo[select.level].percent;
	}
}

// level of home protection to robberies
[System.Serializable]
public class HomeProtection : HomeProperty
{
	// functions

	public HomeProtection(HomeControl hc)
	{
		this.hc = hc;
	}
	
	public string getLevelName()
	{
		return ((Protections)select.level).ToString();
	}

	public Protections getLevelEnum()
	{
		return (Protections)select.level;
	}

	public void setLevel(ref int l)
	{
		l = Mathf.Clamp(l, 0, 4);
		level = l;
		select.level = l;
	}

	public void	applyLevel()
	{
		acceptLevel();
		// write it -- money was paid
		hc.protectLevel = select.level;
	}

	/// <summary>
	/// Steps one level within 0..3 and reports whether it moved. At either end it returns false.
	/// </summary>
	public bool	selectLevel(int direction)
	{
		int last = select.level;
		select.level = Mathf.Clamp(last + direction, 0, 3);

		return last != select.level;
	}

	/// <summary>
	/// This is the one-time price difference. It is negative when stepping down.
	/// </summary>
	public float getLevelLeapCosts()
	{
		LevelInfo l0 = levelInfo[level];
		LevelInfo l1 = levelInfo[select.level];
		return l1.price - l0.price;
	}
}

// level of home maintenance policy
[System.Serializable]
public class HomeMaintenance : HomeProperty
{
	// functions

	public HomeMaintenance(HomeControl hc)
	{
		this.hc = hc;
	}

	public string getLevelName()
	{
		return ((Maintenances)select.level).ToString();
	}

	public Maintenances getLevelEnum()
	{
		return (Maintenances)select.level;
	}

	/// <summary>
	/// Here the level is derived from the percent through the table ranges, not set directly.
	/// </summary>
	public void	setPercent(ref int p)
	{
		p = Mathf.Clamp(p, 0, 125);
		select.set(p);
		level = select.level;
		percent = select.percent;
	}

	/// <summary>
	/// acceptLevel takes percent from the table. It is then overwritten because a paid percent may
	/// lie between table values.
	/// </summary>
	public void	applyLevel()
	{
		acceptLevel();
		percent = select.percent;
		// write it -- money was paid
		hc.maintainPercent = select.percent;		
	}

	/// <summary>
	/// Moves to the nearest table percent or paid percent on that side. It stays put when there is
	/// none.
	/// </summary>
	public bool	selectLevel(int direction)
	{
		// incr./decr. with respect of predefined values
		int last = select.percent;
		select.findNeighbours();

		if(direction < 0 & select.s1) 
		{
			select.set(select.p1);
		}

		if(direction > 0 & select.s2) 
		{
			select.set(select.p2);
		}

		return last != select.percent;
	}

	/// <summary>
	/// Example: price 100 to 300 and percent 50 to 80 gives 200 + 30 = 230. Above 100, the whole
	/// percent change is counted twice, so 100 to 110 adds 20.
	/// </summary>
	public float getLevelLeapCosts()
	{
		LevelInfo l0 = levelInfo[level];
		LevelInfo l1 = levelInfo[select.level];

		// pay for high-grade
		float leapLevel = l1.price - l0.price;
		// pay for percent change
		float percentLeap = select.percent - percent;
		// pay for extra over 100%
		float extraLeap = select.percent > 100 ? select.percent - percent : 0;

		// A negative total at level 0 returns 0 instead of a refund. At other levels the negative
		// amount is returned.
		float costs = leapLevel + percentLeap + extraLeap;

		// opening paid by fee
		float top = costs < 0f & select.level == 0 ? 0f : 1f;
		
		return costs*top;
	}

	/// <summary>
	/// Signed distance between the selected percent and the paid percent.
	/// </summary>
	public int getPosition()
	{
		return select.percent - percent;
	}
}

// select part of maintainance policy
public class HomeSelect
{
	public int 	level;											// for protection and maintainance
	public int	percent;										// for maintainance
	public bool	s1;												// next existing maintain value left
	public bool	s2;												// next existing maintain value right
	public int	p1;												// value of left
	public int	p2;												// value of right
	private HomeProperty hp;

	// functions

	public HomeSelect(HomeProperty hp)
	{
		this.hp = hp;
	}

	public void	set(int pc)
	{
		percent = pc;
		level = findLevel(pc);
	}

	/// <summary>
	/// Level i covers the range from the previous percent (exclusive) up to its own percent
	/// (inclusive), so percents must ascend. With 25,50,100,125: 60 gives 2 and 130 gives -1.
	/// </summary>
	public int	findLevel(int pcent)
	{
		// find level of percent value
		int prev = -1;
		int lvl = -1;

		for(int i=0;i<hp.levelInfo.Length;i++)
		{
			if(pcent > prev & pcent <= hp.levelInfo[i].percent) 
			{
				lvl = i; 
			}

			prev = (int)hp.levelInfo[i].percent;
		}

		return lvl;
	}

	/// <summary>
	/// ±1000 means no neighbour; s1 and s2 tell whether one was found. The paid percent is included
	/// so the selection can return to it.
	/// </summary>
	public void	findNeighbours()
	{
		// locate neighbours of selected percent

		s1 = false;
		s2 = false;
		p1 = -1000;
		p2 = 1000;

		// include current settings
		compare(hp.percent);

		for(int i=0;i<hp.levelInfo.Length;i++)
		{
			compare((int)hp.levelInfo[i].percent);
		}
	}

	/// <summary>
	/// Values equal to the current percent are never taken.
	/// </summary>
	public void compare(int pc)
	{
		if(pc < percent & pc > p1) { p1 = pc; s1 = true; }
		if(pc > percent & pc < p2) { p2 = pc; s2 = true; }
	}
}

// control of home part of play
public class HomesPage
{
	public string		titleText;
}

public class HomesLevel
{
	public HomeLevelText protect = new HomeLevelText();
	public HomeLevelText maintain = new HomeLevelText();
}

/// <summary>
/// get holds the text for a level about to be bought, got the text once it is in place.
/// </summary>
public class HomeLevelText
{
	public List<string>	get = new List<string>();
	public List<string>	got = new List<string>();
}
}
