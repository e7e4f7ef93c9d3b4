/*
 * Holds class, variant and fire stats copied from a capability record, plus movement bonus
 * counters cleared by ResetMovement. Move spends any cost beyond mf minus ppMalus from three bonus
 * pools in a fixed order, and the would-be fields carry pending bonus values into and out of each
 * move. SetLocation and Rally take control of the location for the owner when no enemy unit is
 * there. CopyProperties gives units built from another unit that unit's state together with new
 * capability stats.
 */
using System.Xml.Serialization;

[XmlInclude(typeof(Squad)), XmlInclude(typeof(Crew)), XmlInclude(typeof(HalfSquad))]
public class MMC : Infantry {

	public static string CLAZZ_SS = "SS";
	public static string CLAZZ_ELITE = "E";
	public static string CLAZZ_FIRST_LINE = "1";
	public static string CLAZZ_SECOND_LINE = "2";
	public static string CLAZZ_CONSCRIPTS = "C";
	public static string CLAZZ_GREEN = "G";

	public string clazz;
	public string variant;
	public float fp;
	public float range;
	public bool assaultFire;
	public bool sprayingFire;
	public int smokePlacementExponent;
	public float smokePlacedMF;
	public float mfLeaderBonus;
	public float mfLeaderBonusSpent;
	public float ppLeaderBonus;
	public float ppLeaderBonusSpent;
	public int bpv;
	/// <summary>
	/// Not serialized; GetMFWithWouldBeBonuses and Move read these pending values, and Move writes
	/// back what remains after spending.
	/// </summary>
	[XmlIgnore]
	public float mfLeaderBonusWouldBe;
	[XmlIgnore]
	public float ppLeaderBonusWouldBe;

	public MMC() {
	}

	override public void ResetMovement() {
		this.mfLeaderBonus = 0f;
		this.mfLeaderBonusSpent = 0f;
		this.ppLeaderBonus = 0f;
		this.ppLeaderBonusSpent = 0f;
		smokePlacedMF = 0f;
		base.ResetMovement();
	}

	override public void Move(float mfCost, Location targetLocation) {
		// Adopts the would-be bonuses and malus as the current values before any spending.
		mfRoadBonus = mfRoadBonusWouldBe;
		mfLeaderBonus = mfLeaderBonusWouldBe;
		ppLeaderBonus = ppLeaderBonusWouldBe;
		ppMalus = ppMalusWouldBe;
		// num is the part of the cost that mf minus ppMalus cannot cover. Example: mf 4, ppMalus 1
		// and cost 5 give num 2, so mf drops by 3 to 1; the 2 then comes from ppLeaderBonus, then
		// mfLeaderBonus, then mfRoadBonus.
		float num = mfCost - (mf - ppMalus);
		if (num > 0f) {
			this.mf -= mfCost - num;
			if (this.ppLeaderBonus >= num) {
				this.ppLeaderBonus -= num;
				this.ppLeaderBonusSpent += num;
			}
			else {
				num -= this.ppLeaderBonus;
				this.ppLeaderBonusSpent += this.ppLeaderBonus;
				this.ppLeaderBonus = 0f;
				// Whatever the three pools cannot cover is charged nowhere, and num is then
				// discarded.
				if (num > 0f) {
					if (this.mfLeaderBonus >= num) {
						this.mfLeaderBonus -= num;
						this.mfLeaderBonusSpent += num;
					}
					else {
						num -= this.mfLeaderBonus;
						this.mfLeaderBonusSpent += this.mfLeaderBonus;
						this.mfLeaderBonus = 0f;
						if (num > 0f) {
							if (this.mfRoadBonus >= num) {
								this.mfRoadBonus -= num;
								this.mfRoadBonusSpent += num;
							}
							else {
								num -= this.mfRoadBonus;
								this.mfRoadBonusSpent += this.mfRoadBonus;
								this.mfRoadBonus = 0f;
							}
						}
					}
				}
			}
			// Writes the remaining bonuses back to the would-be fields only on the path where
			// bonuses were drawn on.
			mfRoadBonusWouldBe = mfRoadBonus;
			mfLeaderBonusWouldBe = mfLeaderBonus;
			ppLeaderBonusWouldBe = ppLeaderBonus;
		}
		else {
			// When mf minus ppMalus covers the cost, mf alone pays and no bonus is touched.
			this.mf -= mfCost;
		}
		base.Move(mfCost, targetLocation);
	}

	override public void KillInAction() {
		base.KillInAction();
	}

	override public float GetMFWithWouldBeBonuses() {
		return (mf + mfRoadBonusWouldBe + mfLeaderBonusWouldBe) - ppMalusWouldBe + ppLeaderBonusWouldBe;
	}

	override public void Rally() {
		base.Rally();
		if (!location.ContainsEnemyUnit(ww2t.scenario.GetOtherSide(owner))) {
			location.SetControl(owner, false);
		}
	}
	
	override public void SetLocation(Location location_) {
		// Only a unit in good order takes control, passing false where Dummy passes true.
		if (IsInGoodOrder() && !location_.ContainsEnemyUnit(ww2t.scenario.GetOtherSide(owner))) {
			location_.SetControl(owner, false);
		}
		base.SetLocation(location_);
	}
	
	public void PlaceSmokeGrenade(float mf, Location targetLocation) {
		// Placing smoke spends mf like a move to targetLocation and records the amount, which
		// ResetMovement clears.
		Move(mf, targetLocation);
		smokePlacedMF = mf;
	}

	/// <summary>
	/// Copies state from mmc and stats from cap; weapons, movement history and event history are
	/// not copied here, and HalfSquad pulls them in IsInitialized.
	/// </summary>
	public void CopyProperties(MMC mmc, MMCCapability cap) {
		nationality = mmc.nationality;
		setupCondition = mmc.setupCondition;
		owner = mmc.owner;
		locationID = mmc.locationID;
		mfLeaderBonus = mmc.mfLeaderBonus;
		mfLeaderBonusSpent = mmc.mfLeaderBonusSpent;
		ppLeaderBonus = mmc.ppLeaderBonus;
		ppLeaderBonusSpent = mmc.ppLeaderBonusSpent;
		ppMalus = mmc.ppMalus;
		mf = mmc.mf;
		mfSpent = mmc.mfSpent;
		mfRoadBonus = mmc.mfRoadBonus;
		mfRoadBonusSpent = mmc.mfRoadBonusSpent;
		isPinned = mmc.isPinned;
		canSelfRally = mmc.canSelfRally;
		isDesperationMorale = mmc.isDesperationMorale;
		isBroken = mmc.isBroken;
		hasMoveEnded = mmc.hasMoveEnded;
		hasAdvanced = mmc.hasAdvanced;
		hasPrepFired = mmc.hasPrepFired;
		hasFirstFired = mmc.hasFirstFired;
		hasFinalFired = mmc.hasFinalFired;
		hasMoved = mmc.hasMoved;
		isAssaulting = mmc.isAssaulting;
		isExhausted = mmc.isExhausted;
		wasExhausted = mmc.wasExhausted;
		isBoundingFire = mmc.isBoundingFire;
		isKIA = mmc.isKIA;
		mustRout = mmc.mustRout;
		canRout = mmc.canRout;
		mustCC = mmc.mustCC;
		isInMelee = mmc.isInMelee;
		isWithdrawingFromMelee = mmc.isWithdrawingFromMelee;
		withdrawToLocation = mmc.withdrawToLocation;
		hasFired = mmc.hasFired;
		isConcealed = mmc.isConcealed;
		isConcealedDuringSetup = mmc.isConcealedDuringSetup;
		isHidden = mmc.isHidden;
		isHiddenDuringSetup = mmc.isHiddenDuringSetup;
		hasWA = mmc.hasWA;
		isEntrenched = mmc.isEntrenched;
		hasPushedGun = mmc.hasPushedGun;
		hasLowCrawled = mmc.hasLowCrawled;
		canReveal = mmc.canReveal;
		hasCrestStatus = mmc.hasCrestStatus;
		hasDeclaredCrestMove = mmc.hasDeclaredCrestMove;
		hasDeclaredEntrenchMove = mmc.hasDeclaredEntrenchMove;
		isTemporarilyImmobilized = mmc.isTemporarilyImmobilized;
		laborManhandling = mmc.laborManhandling;
		laborClearance = mmc.laborClearance;
		laborEntrenchment = mmc.laborEntrenchment;

		clazz = cap.clazz;
		variant = cap.variant;
		fp = cap.fp;
		range = cap.range;
		morale = cap.morale;
		assaultFire = cap.assaultFire;
		sprayingFire = cap.sprayingFire;
		brokenMorale = cap.brokenMorale;
		smokePlacementExponent = cap.smokePlacementExponent;
		bpv = cap.bpv;
	}

	override public void IsInitialized() {
		base.IsInitialized();
	}

}
