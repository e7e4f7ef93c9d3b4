/*
 * Holds the shared references that input components reach through, runs commands through the
 * game's Do method, and creates and destroys the single map input.
 */
using UnityEngine;

public class InputManager {
	public WW2T ww2t;
  public ConsoleInputNew consoleInput;
  public ChatInput chatInput;

  private Game game;
	private GameInput gameInput;
  private MapInput mapInput;

	public InputManager(Game g, GameInput gI, WW2T ww2t_) {
		game = g;
		gameInput = gI;
    ww2t = ww2t_;
	}

  public bool ExecuteCommand(Command c) {
    return ww2t.Do(c.actor, c.action, (object[])c.methodParametersOnly, c.isLogged, c.doSendOverNetwork, c.isShownInLog);
  }

  /// <summary>
  /// Works like ExecuteCommand, but also passes the command's index.
  /// </summary>
  public bool ExecuteCommandWithIndex(Command c) {
    return ww2t.Do(c.index, c.actor, c.action, (object[])c.methodParametersOnly, c.isLogged, c.doSendOverNetwork, c.isShownInLog);
  }

	public void AddInput(InputInterface input) {
		input.SetInputManager(this);
	}

	public MapInput CreateMapInput() {
    mapInput = game.CreateMapInput();
		mapInput.SetGameInput(gameInput);
		AddInput(mapInput);
    return mapInput;
	}

  /// <summary>
  /// Destroys the whole game object that carries the map input, not just the component.
  /// </summary>
  public void DestroyMapInput() {
    if (mapInput != null) {
      Object.Destroy(mapInput.gameObject);
    }
	}
}
