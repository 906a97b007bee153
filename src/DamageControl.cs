/*
 * Turns the car's collisions into damage sounds and damage values. Each collision entry counts
 * only while the car is taken and in Normal state. It then types up to eight contacts, measures
 * how much the car's direction changed since the previous collision event, and feeds impacts into
 * the body and gear components. Both components are passed to CarControl.applyDamage when either
 * produced volume. init must run first; before it, cc is null and every collision is ignored.
 */
#undef DELOG
using UnityEngine;


namespace TCar
{
	public class DamageControl : MonoBehaviour
	{
		private CarControl cc;

		/// <summary>
		/// This is the velocity saved at the previous collision event, not the previous frame. It
		/// starts at zero, and zero normalizes to zero, so the first collision gets dot 0 and ndv
		/// 1.
		/// </summary>
		private Vector3 velLast;

		public DamageComponent gear;
		public DamageComponent body;

		private  DamageContact[] contacts;

		public DamageControl()
		{
		}

		public void init()
		{
			cc      = gameObject.GetComponent<CarControl>();
			gear    = new DamageComponent(DamageType.Gear);
			body    = new DamageComponent(DamageType.Body);
			// Eight reusable slots; updateContacts fills only the first min(contact count, 8) of
			// them.
			contacts = new DamageContact[8];// total number of contacts detected
			for(int i = 0; i < contacts.Length; i++)
			{	contacts[i] = new DamageContact();
			}
		}

		private void OnCollisionEnter(Collision co)
		{	if(cc == null)
			{	return;
			}
			if(!cc.taken)
			{	return;
			}
			if(cc.state != CarState.Normal)
			{	return;
			}

			GameObject go = gameObject;
			Vector3    ev = go.transform.forward;// front of myCar
			Vector3    iv =-go.transform.up;     // bottom of myCar

			// Both components are cleared so their volumes reflect only this collision.
			body.clear();
			gear.clear();
			updateContacts(co);
			int    count = co.contacts.Length;
			float  speed = co.relativeVelocity.magnitude;
			Vector3 vel  = gameObject.GetComponent<Rigidbody>().velocity;

			float dot = Vector3.Dot(vel.normalized, velLast.normalized);
			velLast = vel;
			// ndv is 0 when the direction is unchanged, 1 at a right angle and 2 when reversed.
			// For example, dot 0.9 gives ndv 0.1: the body branch runs with vol 0.05, but the gear
			// branch (which needs > 0.2) does not.
			float ndv = 1f - dot;


			// Body Work
			if(ndv > 0.02f)
			{	float vol = ndv * 0.5f;
				// Only the first three contacts can add body impacts, each passing the dot of the
				// car's forward axis with the contact normal.
				if( (count >= 1) && (contacts[0].dt == DamageType.Body) )
				{	float dot0 = Vector3.Dot(ev, co.contacts[0].normal);
					body.addImpact(dot0, vol);
				}
				if( (count >= 2) && (contacts[1].dt == DamageType.Body) )
				{	float dot1 = Vector3.Dot(ev, co.contacts[1].normal);
					body.addImpact(dot1, vol);
				}
				if( (count >= 3) && (contacts[2].dt == DamageType.Body) )
				{	float dot2 = Vector3.Dot(ev, co.contacts[2].normal);
					body.addImpact(dot2, vol);
				}
				body.updateVolume();
				body.playSounds();
			}

			// Gear Voices
			if(ndv > 0.2f)
			{	if( (count >= 1) && (contacts[0].dt == DamageType.Gear) )
				{	float vol0 = (1f - Vector3.Dot(iv, co.contacts[0].normal)) * speed;
					if(vol0 > 0.15f)
					{	gear.addImpact(vol0, vol0);
					}
				}
				if( (count >= 2) && (contacts[1].dt == DamageType.Gear) )
				{	float vol1 = (1f - Vector3.Dot(iv, co.contacts[1].normal)) * speed;
					if(vol1 > 0.15f)
					{	gear.addImpact(vol1, vol1);
					}
				}
				gear.updateVolume();
				gear.playSounds();
			}

			// General

			if(gear.volume + body.volume > 0f)
			{	cc.applyDamage(gear, body);
			}
		}

		private void updateContacts(Collision co)
		{
			int nctcs = Mathf.Min(co.contacts.Length, contacts.Length);
			for(int i = 0; i < nctcs; i++)
			{	contacts[i].setType(co.contacts[i]);
			}
		}
	}// class DamageControl
}// namespace
