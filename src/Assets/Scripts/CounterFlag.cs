using System.Collections.Generic;

/// <summary>
/// A flag shown above a counter on the map (fire status, concealment, fire lane...), by type.
/// TEXT holds the label and SPRITE_ATLAS_INDICES the sprite (and label color) of each type.
/// </summary>

public class CounterFlag {

	public static int TYPE_PREP_FIRE = 0;
	public static int TYPE_BOUNDING_FIRE = 1;
	public static int TYPE_FINAL_FIRE = 2;
	public static int TYPE_FIRST_FIRE = 3;
	public static int TYPE_CONCEALED = 4;
	public static int TYPE_HIDDEN = 5;
	public static int TYPE_FIRE_LANE = 6;
	public static int TYPE_INTENSIVE_FIRE = 7;
	public static int TYPE_CA_CHANGED = 8;
	public static int TYPE_EMPLACED = 9;
	public static int TYPE_PINNED = 10;
	public static int TYPE_DM = 11;
	public static int TYPE_CX = 12;
	public static int TYPE_TI = 13;
	public static int TYPE_WA = 14;
	public static int TYPE_ENTRENCHED = 15;

	public static string[] TEXT = new string[] { "Prep Fire", "Bounding Fire", "Final Fire", "First Fire", "Concealed", "Hidden", "Fire Lane", "Intensive Fire", "CA changed", "Emplaced", "Pinned", "DM", "CX", "TI", "WA", "Foxhole" };
	public static int[] SPRITE_ATLAS_INDICES = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 1, 3, 6, 9 };

	public int type;

	public CounterFlag(int type_) {
		type = type_;
	}

	/// <summary>
	/// The flags a unit or a weapon shows
	/// </summary>
	public static List<CounterFlag> GetCounterFlags(PlayerCounter pc) {
		List<CounterFlag> flags = new List<CounterFlag>();
		if (pc.Is(typeof(Unit))) {
			Unit u = (Unit)pc;
			AddFireFlag(flags, u.hasPrepFired, u.isBoundingFire, u.hasFinalFired, u.hasFirstFired);
			AddFlag(flags, TYPE_CONCEALED, u.IsConcealed());
			AddFlag(flags, TYPE_HIDDEN, u.isHidden);
			AddFlag(flags, TYPE_PINNED, u.isPinned);
			AddFlag(flags, TYPE_DM, u.isDesperationMorale);
			AddFlag(flags, TYPE_CX, u.isExhausted);
			AddFlag(flags, TYPE_TI, u.isTemporarilyImmobilized);
			AddFlag(flags, TYPE_WA, u.hasWA);
			AddFlag(flags, TYPE_ENTRENCHED, u.isEntrenched);
		} else if (pc.Is(typeof(Weapon))) {
			Weapon w = (Weapon)pc;
			AddFireFlag(flags, w.hasPrepFired, w.isBoundingFire, w.hasFinalFired, w.hasFirstFired);
			AddFlag(flags, TYPE_CONCEALED, w.isPossessed && w.isPossessedByInfantry.IsConcealed());
			AddFlag(flags, TYPE_HIDDEN, w.isPossessed && w.isPossessedByInfantry.isHidden);
			if (w.Is(typeof(SupportWeapon))) {
				SupportWeapon sw = (SupportWeapon)w;
				AddFlag(flags, TYPE_FIRE_LANE, sw.hasFireLane || sw.hasDeclaredFireLane);
			} else if (w.Is(typeof(Gun))) {
				Gun gun = (Gun)w;
				AddFlag(flags, TYPE_INTENSIVE_FIRE, gun.hasIntensiveFired);
				AddFlag(flags, TYPE_CA_CHANGED, gun.hasChangedCA);
				AddFlag(flags, TYPE_EMPLACED, gun.IsEmplaced());
			}
		}
		return flags;
	}

	// one fire flag at most, as SpriteManager shows it
	private static void AddFireFlag(List<CounterFlag> flags, bool hasPrepFired, bool isBoundingFire, bool hasFinalFired, bool hasFirstFired) {
		if (hasPrepFired) {
			flags.Add(new CounterFlag(TYPE_PREP_FIRE));
		} else if (isBoundingFire) {
			flags.Add(new CounterFlag(TYPE_BOUNDING_FIRE));
		} else if (hasFinalFired) {
			flags.Add(new CounterFlag(TYPE_FINAL_FIRE));
		} else if (hasFirstFired) {
			flags.Add(new CounterFlag(TYPE_FIRST_FIRE));
		}
	}

	private static void AddFlag(List<CounterFlag> flags, int type, bool isShown) {
		if (isShown) {
			flags.Add(new CounterFlag(type));
		}
	}

	// flags of the same type are the same flag, so that a stack shows each type once
	public override bool Equals(object obj) {
		return obj is CounterFlag && ((CounterFlag)obj).type == type;
	}

	public override int GetHashCode() {
		return type;
	}
}
