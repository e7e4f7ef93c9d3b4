/*
 * Plays through online login and match creation with the Harness. After login with the shared
 * LOGIN clicks, a match named Duel on the scenario Outpost opens a Photon room, installs
 * PhotonNetSync and leaves the scenario player waiting, as master, for the other player. Leaving
 * the match disconnects and clears netSync, while the login session lasts. The second test checks
 * that a wrong password, and a match created without choosing a scenario, are both refused.
 */
using Xunit;

// Online play: the web service's login, creating a match (GameBarInput, CreateMatchInput) and waiting for the other
// player in the match's Photon room.
public class OnlineTests
{
	/// <summary>
	/// The clicks that log in with a valid account, shared by both tests.
	/// </summary>
	static string[] LOGIN = { "click Play Match", "click Online", "click User Name", "type player", "click Password", "type ww2t", "click Login" };

	[Fact]
	public void LoginCreateMatchWaitsForOpponentAndExits()
	{
		Harness h = new Harness();
		h.Do(LOGIN);
		string screen = h.Do("click Create new Match", "click Select Scenario", "click Outpost", "click Select Scenario", "click Match Name", "type Duel", "click Create Match", "screen");
		Assert.Contains("[Button] Exit Network Match", screen);
		Assert.Equal("Duel", PhotonNetwork.room.name);
		Assert.IsType<PhotonNetSync>(h.game.net.netSync);
		// The new match is held until the other player joins.
		Assert.True(h.game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady);
		Assert.Equal(ScenarioPlayer.MULTIPLAYER_ROLE_MASTER, h.game.ww2t.scenarioPlayer.masterOrClientChoice);
		Assert.Equal("Outpost", h.game.ww2t.scenarioPlayer.scenarioFileNameChoice);

		screen = h.Do("click Exit Network Match", "screen");
		Assert.Contains("[Button] Play Match", screen);
		// Exiting disconnects from Photon and drops the net sync object.
		Assert.False(PhotonNetwork.connected);
		Assert.Null(h.game.net.netSync);

		// the session lasts: back online, the player is logged in
		screen = h.Do("click Play Match", "click Online", "screen");
		Assert.Contains("[Button] Create new Match", screen);
		Assert.DoesNotContain("Exception", screen);
	}

	[Fact]
	public void WrongPasswordAndIncompleteMatchAreRefused()
	{
		Harness h = new Harness();
		string screen = h.Do("click Play Match", "click Online", "click User Name", "type player", "click Password", "type secret", "click Login", "screen");
		Assert.Contains("Wrong user name or password", screen);
		Assert.Contains("[Button] Register\\nNew User", screen);
		Assert.DoesNotContain("[Button] Logout", screen);

		h.Do("click Password", "type ww2t", "click Login");
		// No scenario is chosen, so Create Match keeps the form open and no room is created.
		screen = h.Do("click Create new Match", "click Match Name", "type Duel", "click Create Match", "screen");
		Assert.Contains("[Button] Create Match", screen);
		Assert.Null(PhotonNetwork.room);

		screen = h.Do("click Cancel", "click Logout", "screen");
		Assert.Contains("[Button] Register\\nNew User", screen);
		Assert.Contains("[Button] Login", screen);
	}
}
