/*
 * Gives single units wound handling: Wound rolls one die and adds one if the unit is already
 * wounded. Above 4 the unit is killed; otherwise it becomes or stays wounded, and every casualty
 * reduction goes through Wound. Move spends only the road bonus beyond mf minus ppMalus. A wound
 * lowers morale by one and drops GetIPC to 0.
 */
using System.Xml.Serialization;

[XmlInclude(typeof(Leader))]
public class SMC : Infantry {

	public bool isWounded;

	public SMC() {}

	override public void IsInitialized() {
		base.IsInitialized();
	}

	override public void Move(float mfCost, Location targetLocation) {
		mfRoadBonus = mfRoadBonusWouldBe;
		ppMalus = ppMalusWouldBe;
		float num = mfCost - (mf - ppMalus);
		if (num > 0f) {
			this.mf -= mfCost - num;
			if (this.mfRoadBonus >= num) {
				this.mfRoadBonus -= num;
				this.mfRoadBonusSpent += num;
			}
			else {
				num -= this.mfRoadBonus;
				this.mfRoadBonusSpent += this.mfRoadBonus;
				this.mfRoadBonus = 0f;
			}
			mfRoadBonusWouldBe = mfRoadBonus;
		}
		else {
			this.mf -= mfCost;
		}
		base.Move(mfCost, targetLocation);
	}

	public Infantry Wound() {
		// Example: a roll of 4 on an already wounded unit gives 5, which is fatal, while an
		// unwounded unit dies only on a 5 or 6.
		int sum = ww2t.dice.Roll(1, 1, 6).sum;
		int num = sum;
		if (isWounded) {
			num++;
		}
		Report(new object[] { ReportEvent.WOUNDED_ID, sum, num });
		Unconceal();
		if (num > 4) {
			Report(new object[] { ReportEvent.WOUND_FATAL_ID });
			ViewEvent viewEvent = new ViewEvent(location);
			viewEvent.AddLine();
			viewEvent.AddValue("SMC KIA due to deadly wound", UnityEngine.Color.red);
			viewEvent.AddValue(nationality, UnityEngine.Color.blue);
			viewEvent.AddLine();
			viewEvent.AddValue("#" + id + " in Loc #" + location.id);
			viewEvent.AddLine();
			viewEvent.AddValue("Wound dr " + num + " >4");
			ww2t.game.vM.Display("ShowEvent", new object[] {viewEvent});
			KillInAction();
			return null;
		}
		else if (isWounded) {
			Report(new object[] { ReportEvent.WOUND_REMAINS_ID });
		}
		else {
			isWounded = true;
			Report(new object[] { ReportEvent.WOUND_BECOMES_ID });
		}
		return this;
	}

	override public Unit CasualtyReduction(bool fromCasualtyMC) {
		return Wound();
	}
	
	override public int GetMorale() {
		if (isWounded) {
			return morale - 1;
		}
		return morale;
	}

	override public int GetSizeNumber() {
		return 1;
	}

	/// <summary>
	/// Concealed units here sort 4000 lower, where the MMC types shown use 1000.
	/// </summary>
	override public int GetSorting() {
		if (IsConcealed()) {
			return base.GetSorting() - 4000;
		}
		else {
			return base.GetSorting();
		}
	}

	override public float GetIPC() {
		if (isWounded) {
			return 0f;
		}
		else {
			return 1f;
		}
	}
	
	override public float GetPPMFMalus() {
		float ipp = pp;
		float ipc = GetIPC();
		if (isExhausted) {
			ipc--;
		}
		// Above 2 pp the malus equals the whole of mf; otherwise it is the excess of pp over ipc,
		// never below 0.
		if (ipp > 2) {
			return mf;
		}
		else {
			return UnityEngine.Mathf.Max((ipp - ipc), 0f);
		}
	}
	
	override public float GetMFWithWouldBeBonuses() {
		return (mf + mfRoadBonusWouldBe) - ppMalusWouldBe;
	}

}
