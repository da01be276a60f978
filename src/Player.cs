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

  public void HandleModCommand(string command) {
  }
}
