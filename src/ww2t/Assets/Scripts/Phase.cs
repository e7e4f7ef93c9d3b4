/// <summary>
/// A game phase that holds rules; each rule command re-runs its Test_UI after acting.
/// </summary>
public interface Phase : Fact
{
	void AddRule(AbstractPhaseRule rule);

	void RemoveRule(AbstractPhaseRule rule);

	void Test_UI(string actor);

	void Refresh();

	void StartPhase();
}
