/*
 * Adds weapon carrying to units: AddWeapon and RemoveWeapon keep the weapons list and its support
 * weapon and gun sublists in step, with pp summed from support weapons. Movement overrides carry
 * support weapons along with the unit. An ordinary move drops guns, while PushGun moves them and
 * unemplaces them, and wasPushGun tells Move which case applies. Breaking, pinning, melee and
 * removal pass on to the weapons, and GetPPMFMalus turns pp beyond GetIPC into a penalty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlInclude(typeof(SMC)), XmlInclude(typeof(MMC))]
public class Infantry : Unit {

	public bool hasLostInherentFirepower;
	public List<int> weaponsUsed;
	public float pp;
	public float ppMalus;
	/// <summary>
	/// Not serialized; IsInitialized rebuilds these lists empty, so after loading they hold nothing
	/// until AddWeapon is called.
	/// </summary>
	[XmlIgnore]
	public List<Weapon> weapons;
	[XmlIgnore]
	public List<SupportWeapon> supportWeapons;
	[XmlIgnore]
	public List<Gun> guns;
	[XmlIgnore]
	public float ppMalusWouldBe;
	/// <summary>
	/// Set by PushGun just before it calls Move and cleared by Move, so that one move skips
	/// dropping guns and moving support weapons.
	/// </summary>
	private bool wasPushGun;

	public Infantry() {}

	override public void ResetMovement() {
		this.ppMalus = 0f;
		this.ppMalusWouldBe = 0f;
		base.ResetMovement();
	}

	override public void IsInitialized() {
		base.IsInitialized();
		pp = 0f;
		weapons = new List<Weapon>();
		supportWeapons = new List<SupportWeapon>();
		guns = new List<Gun>();
		if (weaponsUsed == null) {
			weaponsUsed = new List<int>();
		}
	}
	
	override public void Remove() {
		base.Remove();
	}

	override public void Move(float mfCost, Location targetLocation) {
		base.Move(mfCost, targetLocation);
		if (wasPushGun) {
			wasPushGun = false;
		}
		else {
			// Uses an array snapshot, so the loop is unaffected if DropFromInfantry changes guns.
			if (guns.Count > 0) {
				Gun[] gunsArrey = guns.ToArray();
				foreach (Gun gun in gunsArrey) {
					gun.DropFromInfantry();
				}
			}
			foreach (SupportWeapon supportWeapon in supportWeapons) {
				supportWeapon.hasMoved = true;
				supportWeapon.SetLocation(targetLocation);
			}
		}
	}

	override public void PushGun(float mfCost, Location targetLocation) {
		wasPushGun = true;
		// Move is virtual, so on an MMC or SMC the subclass Move spends movement first and then
		// reaches Infantry.Move, which sees wasPushGun.
		this.Move(mfCost, targetLocation);
		if (guns.Count > 0) {
			Gun[] gunsArrey = guns.ToArray();
			foreach (Gun gun in gunsArrey) {
				gun.SetLocation(targetLocation);
				if (gun.IsEmplaced()) {
					gun.UnEmplace();
				}
			}
		}
	}

	override public void Rout(float mfCost, Location location_) {
		base.Rout(mfCost, location_);
		foreach (SupportWeapon supportWeapon in supportWeapons) {
			supportWeapon.SetLocation(location_);
		}
	}

	override public void LowCrawl(float mfCost, Location location_) {
		base.LowCrawl(mfCost, location_);
		foreach (SupportWeapon supportWeapon in supportWeapons) {
			supportWeapon.SetLocation(location_);
		}
	}
	
	override public void Break() {
		isTemporarilyImmobilized = false;
		foreach (Gun gun in guns) {
			gun.RemoveAcquisition();
		}
		base.Break();
		CancelFireLane();
		RemoveDCIntendedToPlace();
	}
	
	override public void Melee() {
		base.Melee();
		foreach (Gun gun in guns) {
			gun.RemoveAcquisition();
		}
	}
	
	override public void Pin() {
		base.Pin();
		CancelFireLane();
		RemoveDCIntendedToPlace();
	}

	public void AddWeapon(Weapon w) {
		weapons.Add(w);
		if (w.Is(typeof(SupportWeapon))) {
			SupportWeapon sw = (SupportWeapon) w;
			// pp rises by each support weapon's GetPP and RemoveWeapon subtracts it again, so the
			// total stays right only if GetPP returns the same value at removal.
			pp += sw.GetPP();
			supportWeapons.Add(sw);
		}
		else if (w.Is(typeof(Gun))) {
			Gun g = (Gun) w;
			guns.Add(g);
		}
	}

	public void RemoveWeapon(Weapon w) {
		weapons.Remove(w);
		if (w.Is(typeof(SupportWeapon))) {
			SupportWeapon sw = (SupportWeapon) w;
			pp -= sw.GetPP();
			supportWeapons.Remove(sw);
		}
		else if (w.Is(typeof(Gun))) {
			Gun g = (Gun) w;
			guns.Remove(g);
		}
	}
	
	public List<SupportWeapon> GetFunctioningSupportWeapons() {
		List<SupportWeapon> functioningSupportWeapons = new List<SupportWeapon>();
		foreach (SupportWeapon weapon in supportWeapons) {
			// A support weapon counts only if it is neither destroyed nor malfunctioned and
			// HasFirepower is true; guns skip the firepower test.
			if (!weapon.isDestroyed && !weapon.isMalfunctioned && weapon.HasFirepower()) {
				functioningSupportWeapons.Add(weapon);
			}
		}
		return functioningSupportWeapons;
	}
	
	public List<Gun> GetFunctioningGuns() {
		List<Gun> functioningGuns = new List<Gun>();
		foreach (Gun weapon in guns) {
			if (!weapon.isDestroyed && !weapon.isMalfunctioned) {
				functioningGuns.Add(weapon);
			}
		}
		return functioningGuns;
	}

	override public void KillInAction() {
		// Weapons are dropped before the base kill, over a snapshot array in case each drop
		// shrinks weapons.
		Weapon[] arrayWeapons = weapons.ToArray();
		foreach (Weapon w in arrayWeapons) {
			w.DropFromInfantry();
		}
		base.KillInAction();
	}

	override public void KillInActionAndDestroyAnySW() {
		Weapon[] arrayWeapons = weapons.ToArray();
		foreach (Weapon w in arrayWeapons) {
			w.Destroy();
		}
		base.KillInAction();
	}

	override public void RemoveFromPlayDueToOffboardMove() {
		Weapon[] arrayWeapons = weapons.ToArray();
		foreach (Weapon w in arrayWeapons) {
			ww2t.selection.DeselectCounterOnRemove(w);
			ww2t.scenario.RemoveCounterDueToOffboardMove(w);
		}		
		base.RemoveFromPlayDueToOffboardMove();
	}

	public void LoseInherentFirepower() {
		hasLostInherentFirepower = true;
		Report(new object[] { ReportEvent.INHERENT_FP_LOST_ID });
	}

	public void UseSupportWeapon(SupportWeapon sw) {
		// Each support weapon id is recorded once, and Refresh runs only when a new id is added.
		if (!weaponsUsed.Contains(sw.id)) {
			weaponsUsed.Add(sw.id);
			Refresh();
		}
	}
	
	override public bool HasUsedWeapon() {
		return weaponsUsed.Count > 0;
	}

	override public bool IsArmed() {
		return true;
	}

	virtual public float GetIPC() {
		return 0f;
	}
	
	virtual public float GetPPMFMalus() {
		float ipc = this.GetIPC();
		if (isExhausted) {
			ipc -= 1f;
		}
		// Example: pp 3 and GetIPC 2, with exhaustion lowering ipc to 1, gives a malus of 2; the
		// result never falls below 0.
		return Mathf.Max((this.pp - ipc), 0f);
	}

	override public void Refresh() {
		base.Refresh();
		// Guards the case where weapons is still null, as before IsInitialized.
		if (weapons != null) {
			foreach (Weapon weapon in weapons) {
				weapon.Refresh();
			}
		}
	}

	private void CancelFireLane() {
		// Each support weapon with a fire lane is reported and cleared; Break and Pin both call
		// this.
		foreach (SupportWeapon supportWeapon in supportWeapons.ToArray()) {
			if (supportWeapon.hasFireLane) {
				Report(new object[] { ReportEvent.FIRE_LANE_CANCELLED_ID, supportWeapon.id });
				supportWeapon.RemoveFireLane();
			}
		}
	}

	private void RemoveDCIntendedToPlace() {
		foreach (SupportWeapon supportWeapon in supportWeapons.ToArray()) {
			if (supportWeapon.Is(typeof(DemolitionCharge))) {
				DemolitionCharge dc = (DemolitionCharge) supportWeapon;
				if (dc.isIntendedToPlace) {
					dc.AbortPlacementOperation();
				}
			}
		}
	}

}
