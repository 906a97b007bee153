using UnityEngine;

namespace TCar
{
// damage contact: reports specific damage parameters while impact of car against ground

public class DamageContact
{
	public DamageType 
		dt;

	public	DamageContact()
	{
	}

	public void		setType(ContactPoint cp)
	{
		// determine damage type
		dt = DamageType.Unknown;
				
		string colNameA = cp.thisCollider.name;
		string colNameB = cp.otherCollider.name;

		if(colNameA.StartsWith("Wheel") | colNameB.StartsWith("Wheel")) dt = DamageType.Gear;
		// Body is checked after Gear, so a contact touching both a Wheel collider and Complex
		// counts as Body. Any other names leave it Unknown.
		if(colNameA.Equals("Complex") | colNameB.Equals("Complex")) dt = DamageType.Body;
	}
};

}
