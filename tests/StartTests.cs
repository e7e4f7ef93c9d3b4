/*
 * Checks that a new harness opens on the main menu with its five buttons and no exception text.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheMainMenu()
	{
		string screen = new Harness().Do("screen");
		foreach (string label in new string[] { "Exit Game", "Play Match", "Edit Map", "Edit Scenario", "About" })
		{
			Assert.Contains("[Button] " + label, screen);
		}
		Assert.DoesNotContain("Exception", screen);
	}
}
