/*
 * Keeps the currently aimed ObjectInfo and updates the dial symbols and footer names to match.
 * selectAim treats a null request or the player's own car alike: it stores the player car's info
 * and shows wheel sprites. Any other object is stored as given, with sprites chosen by its type.
 * showCurNames writes the stored car and aim names into two footer lines.
 */
#undef DELOG


using UnityEngine;


namespace TCar
{
	public class ObjectSelector
	{
		public ObjectInfo oi   = null;
		public string curCarName = string.Empty;
		public string curAimName = string.Empty;
		public bool   isMyCar  = false;
		private GuiControl    gc;


		public ObjectSelector()
		{
		}

		public void init()
		{
			gc        = GuiControl.o;
			isMyCar   = false;
		}
//------------------------------------------
// Selecting/Aiming objects

		// Select aim object
		public void selectAim(ObjectInfo oi, bool show)
		{
			// A null request counts as the own car, so oi is replaced with the player car's info
			// rather than left null.
			isMyCar = (oi == null) | CarMaster.isMyCar(oi);
			if(oi == null)
			{	Debug.LogWarning("ObjectMaster.selector.selectAim() oi = null");
			}
			if(!isMyCar)
			{	this.oi = oi;
				findObjectSprites(oi, out Sprite sp1, out Sprite sp2);
				gc.icons.dial.sym1.sprite      = sp1;
				gc.icons.dial.sym2.sprite      = sp2;
				// Both glow symbols are reset to no rotation in either branch.
				gc.icons.dial.symG1.transform.rotation = Quaternion.identity;
				gc.icons.dial.symG2.transform.rotation = Quaternion.identity;
			}
			else
			{	this.oi = CarMaster.getMyCarInfo();
				gc.icons.dial.sym1.sprite      = gc.sprites.spriteWheel;
				gc.icons.dial.sym2.sprite      = gc.sprites.spriteWheel;
				gc.icons.dial.symG1.transform.rotation = Quaternion.identity;
				gc.icons.dial.symG2.transform.rotation = Quaternion.identity;
			}
			if(show)
			{	selectShowOi(oi);
			}
		}


		private void selectShowOi(ObjectInfo oi)
		{
			if(oi != null)
			{	string text = "Selected "+(isMyCar ? "Car: " : "Target: ")+ oi.label;
				GuiText.pop(GuiText.Pos.Head, 2f, text);
			}
		}
		private void findObjectSprites(ObjectInfo oi, out Sprite sp1, out Sprite sp2)
		{	switch(oi != null ? oi.otype : ObjectType.None)
			{	case ObjectType.Car:       sp1 = gc.sprites.spriteCar;     sp2 = gc.sprites.spriteCarGlow;     break;
				case ObjectType.Home:      sp1 = gc.sprites.spriteHome;    sp2 = gc.sprites.spriteHomeGlow;    break;
				case ObjectType.LeafTree:  sp1 = gc.sprites.spriteTree;    sp2 = gc.sprites.spriteTreeGlow;    break;
				case ObjectType.BusStop:   sp1 = gc.sprites.spriteBustop;  sp2 = gc.sprites.spriteNone;      break;
				case ObjectType.GasStation:sp1 = gc.sprites.spriteGastat;  sp2 = gc.sprites.spriteNone;      break;
				case ObjectType.School:    sp1 = gc.sprites.spriteSchool;  sp2 = gc.sprites.spriteNone;      break;
				default:                   sp1 = gc.sprites.spriteNone;    sp2 = gc.sprites.spriteNone;      break;
			}
		}

		public void showCurNames()
		{
			// For example, curCarName "Rex" gives "~ Rex ~" in Foot2. Both lines are popped even
			// when their name is empty.
			string foot2 = string.Empty;
			if(curCarName != string.Empty)
			{	foot2 += "~ " + curCarName + " ~";
			}
			string foot1 = string.Empty;
			if(curAimName != string.Empty)
			{	foot1 += "> " + curAimName + " <";
			}
			GuiText.pop(GuiText.Pos.Foot2, -1f, foot2);
			GuiText.pop(GuiText.Pos.Foot1, -1f, foot1);
		}

		private ObjectInfo getObjectInfo(Collider c)
		{
			// Searches the collider's object and then its parents.
			return c.gameObject.GetComponentInParent<ObjectInfo>();
		}


		private void delog(int m)
		{
			// Only codes 11, 12 and 13 print anything.
			string text = "ObjectMaster.selectObjectDoubleTap() DoubleClick registered... " ;
			if(m == 11)
			{	Debug.Log(text+ "on 'Something'");
			}
			if(m == 12)
			{	Debug.Log(text+ "on the Same Object!");
			}
			if(m == 13)
			{	Debug.Log(text+ "on 'Nothing'");
			}
		}
	}
}
