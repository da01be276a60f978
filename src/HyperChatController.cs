using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;


public class HyperChatController : MonoBehaviour {
  public TMP_InputField inputField;
  private MessageViewController messageViewController;
  private UserListController userListController;
  public TMP_Text roomName;


  //setup local player
  public Player localPlayer;

  private User localUser;
  private int lastChatLength;

  // Start is called before the first frame update
  void Start() {
    userListController = GetComponentInChildren<UserListController>();
    messageViewController = GetComponentInChildren<MessageViewController>();
  }

  // Update is called once per frame
  void Update() {
    HandleInput();
    MaybeUpdateDisplay();
  }

  public void Init(User u) {
    localPlayer.CmdSetUser(u);
    Debug.Log($"Connection set: {u}");
  }

  private void SubmitChat() { //submit text entry (also handles prompt requests from moderators)
    //local user needs to be updated locally as well
    localUser = GameStateInterface.instance.userLookup[localPlayer.connectionID];
    // The non-short-circuit & evaluates both sides. Only moderators' "/"-prefixed text becomes a
    // command; anyone else's is sent as chat.
    if (inputField.text.StartsWith("/") & localUser.userType == UserType.Moderator) {
      localPlayer.HandleModCommand(inputField.text);
    }
    else {
      ChatEntry c = new ChatEntry(inputField.text, localUser, localUser.room);
      localPlayer.CmdSendChatEntry(c);
    }
    ResetChatBox();
  }

  private void ResetChatBox() { //sets chat box to nothing and keeps it active on further updates
    inputField.text = "";
    inputField.Select();
    inputField.ActivateInputField();
  }

  void HandleInput() {
    //enter to submit
    if (Input.GetKeyDown(KeyCode.Return) && inputField.text.Length > 0) {
      SubmitChat();
    }
  }

  void MaybeUpdateDisplay() {
    // Redraws every frame while the game state exists.
    if (GameStateInterface.instance != null)
      RedrawChat();
    else {
      Debug.Log("GameStateInterface not found");
    }
  }

  public void RedrawChat() {
    Debug.Log($"{localPlayer}, {localPlayer.connectionID}, {GameStateInterface.instance}");
    // Throws until this client's connection ID appears in the synced userLookup.
    localUser = GameStateInterface.instance.userLookup[localPlayer.connectionID]; //client-specific fetch for local user
    // Shows only the current room. Mod-only entries show only to moderators.
    List<ChatEntry> entries = GameStateInterface.instance.chatLog.Where(o => o.room == localUser.room && (!o.modOnly || localUser.userType == UserType.Moderator)).ToList();
    messageViewController.RedrawChat(entries);
    List<string> names = GameStateInterface.instance.GetUserList().Where(o => o.room == localUser.room).Select(o => o.username).ToList();
    userListController.SetUsernames(names);
    roomName.text = localUser.room == 0 ? "Global Room" : $"Room {localUser.room}";
  }


}
