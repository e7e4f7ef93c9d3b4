/// <summary>
/// A Fact that also answers Test_UI with a bool for a given actor.
/// </summary>
public interface Rule : Fact
{
	bool Test_UI(string actor);
}
