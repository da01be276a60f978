/*
 * Each player object relays its client's user, chat entries and slash commands to the shared
 * GameStateInterface instance, and receives its connection ID and redraw calls. OnStartLocalPlayer
 * must run before RpcUpdateView, since it sets the window that redraws.
 */
using UnityEngine;
using Mirror;

public class Player : NetworkBehaviour {
  [SyncVar]
  public int connectionID;

  private HyperChatController hyperChatController;

  public override void OnStartLocalPlayer() {
    //the newest window is the one that just joined
    hyperChatController = FindObjectOfType<HyperChatController>();
    hyperChatController.localPlayer = this;
  }

  [ClientRpc]
  public void RpcSetID(int id) {
    connectionID = id;
  }

  [ClientRpc]
  public void RpcUpdateView() {
    hyperChatController.RedrawChat();
  }

  [Command]
  public void CmdSetUser(User u) {
    GameStateInterface.instance.CmdSetUser(connectionID, u);
  }

  [Command]
  public void CmdSendChatEntry(ChatEntry c) {
    GameStateInterface.instance.AddChatEntry(c);
  }

  [Command]
  public void HandleModCommand(string command) { //"/job argument", typed by a moderator
    GameStateInterface game = GameStateInterface.instance;
    // Substring(1) drops the slash; a count of 2 keeps the rest whole, so "/all hello rooms" gives
    // "all" and "hello rooms". Without an argument, the cases reading words[1] throw.
    string[] words = command.Substring(1).Split(' ', 2);
    switch (words[0]) {
      case "rooms":
        game.ListRooms();
        break;
      case "breakout":
        game.Breakout(int.Parse(words[1]));
        break;
      case "endbreakout":
        game.EndBreakout();
        break;
      case "addrooms":
        game.CmdAddRooms(int.Parse(words[1]));
        break;
      case "all":
        // Sent as the moderator's own user, found by this player's connectionID.
        game.SendToAllRooms(new ChatEntry(words[1], game.userLookup[connectionID], 0));
        break;
      case "summarize":
        game.SummarizeRoom(int.Parse(words[1]));
        break;
      case "propagate":
        game.Propagate();
        break;
      case "test":
        game.SummarizeTest();
        break;
      default:
        Debug.Log($"Unknown command: {command}");
        break;
    }
  }
}
