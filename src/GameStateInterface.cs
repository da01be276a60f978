/*
 * Holds the shared chat state on the server and mirrors it to clients: a user table keyed by
 * connection ID, the chat log, and the room numbers. Room 0 is the global room. The network
 * manager adds and removes users as connections come and go, and clients replace their user or add
 * rooms through commands. The breakout methods move non-moderators between rooms, and the summary
 * methods send a room's recent chat to ChatGPT and post the reply. Start publishes the static
 * instance that other components read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mirror;
using Debug = UnityEngine.Debug;
using System;
using Betalgo.Ranul.OpenAI.ObjectModels.RequestModels;
using Betalgo.Ranul.OpenAI.ObjectModels.ResponseModels;

public class GameStateInterface : NetworkBehaviour {
  /// <summary>
  /// Start sets this on every peer, so it is null until this object has started.
  /// </summary>
  public static GameStateInterface instance;
  public string sessionID;
  /// <summary>
  /// Authors for system notices and ChatGPT replies; they are created only on the server, in Start.
  /// </summary>
  private User systemUser;
  private User chatGPTUser;
  [SyncVar]
  public List<Player> players;
  [SyncVar]
  public List<int> rooms;
  public readonly SyncDictionary<int, User> userLookup;
  public readonly SyncList<ChatEntry> chatLog;
  // Start is called before the first frame update
  void Start() {
    Debug.Log("GameStateInterface is alive");
    instance = this;

    if (!isServer) return;
    Debug.Log("Start: starting server.");
    sessionID = DateTime.Now.ToFileTimeUtc().ToString();
    SetupSystemUser();

  }

  // Update is called once per frame
  void Update() {
    if (isServer)
      UpdatePlayerList();
  }
  void SetupSystemUser() {
    systemUser = new User("System", Color.black, UserType.System);
    // Both helper users are UserType.System, and GetChatRoomHistory filters that type out, so
    // their notices and ChatGPT's replies never reach later prompts.
    systemUser.uniqueID = "0";
    chatGPTUser = new User("ChatGPT 3.5", Color.gray, UserType.System);
    chatGPTUser.uniqueID = "-1";
  }

  public List<User> GetUserList() {
    return userLookup.Values.ToList();
  }

  public void ConnectUser(NetworkConnection c) {
    // Gives each connection a default User under its connection ID and tells that client its ID;
    // it reads c.identity, so it must run after AddPlayerForConnection.
    userLookup.Add(new KeyValuePair<int, User>(c.connectionId, new User()));
    c.identity.GetComponent<Player>().RpcSetID(c.connectionId);
  }

  public void DisconnectUser(int connectionID) {
    userLookup.Remove(connectionID);
  }

  void UpdatePlayerList() {
    players = FindObjectsOfType<Player>().ToList();
  }

  [Command]
  public void CmdSetUser(int connectionID, User u) {
    if (!isServer) {
      Debug.Log("Not called from server");
    }
    // Replacing the entry syncs the new user to clients; the RPC then asks that connection's
    // Player to refresh its view.
    userLookup[connectionID] = u;
    NetworkServer.connections[connectionID].identity.GetComponent<Player>().RpcUpdateView();
  }

  public void AddChatEntry(ChatEntry c) {
    if (!isServer) return;
    chatLog.Add(c);
  }

  public void AddChatEntry(ChatEntry c, int room) {
    if (!isServer) return;
    // Copies the entry so each room gets its own log item; the copy takes modOnly false regardless
    // of c.
    ChatEntry t = new ChatEntry(c.message, c.user, room);
    chatLog.Add(t);
    Debug.Log($"Added chat: {t}, {t.room}, {room}");
  }

  public void AddChatEntry(string s, int connectionID) {
    if (!isServer) return;
    // Reads the sender's current room from the user table, so a user moved by a breakout posts
    // into the new room.
    ChatEntry c = new ChatEntry(s, userLookup[connectionID], userLookup[connectionID].room);
    chatLog.Add(c);
  }

  public void UpdateUserRoom(int id, int room) {
    // Writing the user back through the indexer lets the SyncDictionary record the change for
    // clients.
    User u = userLookup[id];
    u.room = room;
    userLookup[id] = u;
  }


  [Command]
  public void CmdAddRooms(int numRooms) {
    for (int i = 0; i < numRooms; i++) {
      // Each new room is one past the current maximum: with rooms {0,1,2} and numRooms 2, it
      // appends 3 and then 4. Every reset in this class re-adds 0, so Max always has a value.
      rooms.Add(rooms.Max() + 1);
    }
  }

  public void ListRooms() {
    string s = "ROOMS LIST";
    for (int i = 0; i < rooms.Count; i++) {
      int numUsers = GetUserList().Where(o => o.room == rooms[i]).Count();
      int numMessages = chatLog.Where(o => o.room == rooms[i]).Count();
      s += $"\n -Room {rooms[i]}: {numUsers} users, {numMessages} messages";
    }
    ChatEntry c = new ChatEntry(s, systemUser, 0, true);
    AddChatEntry(c);
  }

  public void Breakout(int numRooms) {
    if (numRooms < 1) {
      Debug.LogError("Num Rooms allocated is less than 1");
      return;
    }
    // Rebuilds rooms as 0 plus 1..numRooms and posts a welcome message into each new room.
    rooms.Clear();
    rooms.Add(0);
    for (int i = 0; i < numRooms; i++) {
      rooms.Add(i + 1);
      AddChatEntry(new ChatEntry($"Welcome to Chat Room {i + 1}", systemUser, i + 1));
    }
    Debug.Log($"New rooms: {rooms}");
    // Moderators are left out, so they stay in their current room.
    List<int> idList = userLookup.Where(o => o.Value.userType != UserType.Moderator).Select(o => o.Key).ToList();
    Debug.Log($"Partitioning connections: {idList}");
    int roomCount = 1;
    foreach (int i in idList) {
      UpdateUserRoom(i, roomCount);
      NetworkServer.connections[i].identity.GetComponent<Player>().RpcUpdateView();
      // Round-robin over rooms 1..numRooms: with 3 rooms, users go to 1, 2, 3, 1, 2 and so on.
      roomCount = (roomCount % numRooms) + 1;
    }
    Debug.Log($"Finished Partitioning");
  }

  public void EndBreakout() {
    rooms.Clear();
    rooms.Add(0);
    // The keys are copied first because UpdateUserRoom writes to userLookup inside the loop; every
    // user, moderators included, returns to room 0.
    foreach (int i in userLookup.Keys.ToList()) {
      UpdateUserRoom(i, 0);
      NetworkServer.connections[i].identity.GetComponent<Player>().RpcUpdateView();
    }
    Debug.Log("Finished End Breakout");
  }

  public void SendToAllRooms(ChatEntry c) {
    // Room 0 is included, so the message also lands in the global room.
    foreach (int i in rooms) {
      AddChatEntry(c, i);
    }
    Debug.Log("Finished Send all");
  }

  public async void SummarizeTest() {
    Debug.Log("Summarizing with test");
    string input = "The Los Angeles Dodgers won the World Series in 2020. Where was it played?";
    ChatEntry c = new ChatEntry(input, systemUser, 0);
    AddChatEntry(c);
    // A failed completion throws here, inside an async void method, so no reply entry is added.
    ChatEntry a = new ChatEntry(await ChatGPTInterface.GetCompletion(input), chatGPTUser, 0);
    AddChatEntry(a);
    Debug.Log("Finished Summarize");
  }

  public string GetChatRoomHistory(int room, int limit = 50) {
    List<ChatEntry> history = chatLog.Where(o => o.room == room && o.user.userType != UserType.System).ToList();
    // Keeps the last limit matches: 70 matching messages with limit 50 skips the first 20.
    history = history.Skip(Mathf.Max(0, history.Count() - limit)).ToList();
    string result = "";
    foreach (var chat in history) {
      string mod = chat.user.userType == UserType.Moderator ? " (mod)" : "";
      result += chat.user.username + mod + ": " + chat.message + "\n";
    }
    return result;
  }

  public async void SummarizeRoom(int room) {
    Debug.Log($"Summarizing room: {room}");
    string history = GetChatRoomHistory(room, 50);

    string input = "This is a block of chat dialog in which a moderator labeled (mod) asks a question to a group of participants. Please summarize the main points raised in the dialog. Also, please identify the response that had the greatest level of support among chat participants. And finally, identify which participants supported that point and which participants expressed conflicting views: \n";
    input += history;

    ChatEntry c = new ChatEntry("Asked ChatGPT:\n" + input, systemUser, 0, true);
    AddChatEntry(c);
    string result = await ChatGPTInterface.GetCompletion(input);
    ChatEntry a = new ChatEntry(result, chatGPTUser, 0);
    AddChatEntry(a);
    Debug.Log("Finished Summarize");
  }

  public async void Propagate() {
    Debug.Log("Propagating summaries from each room to the next:");
    List<int> roundRooms = rooms.ToList();
    foreach (int i in roundRooms) {
      if (i != 0) {
        // Sends each breakout room's summary to the next room and wraps the last back to 1: with
        // rooms {0,1,2,3}, the max is 3, so 1→2, 2→3 and 3→1.
        int receiverRoom = (i % roundRooms.Max()) + 1;
        string history = GetChatRoomHistory(i, 50);
        string input = "This is a block of chat dialog in which a moderator labeled (mod) asks a question to a group of participants. Please summarize the main points raised in the dialog. Also, please identify the response that had the greatest level of support among chat participants. And finally, identify which participants supported that point and which participants expressed conflicting views: \n";
        input += history;
        ChatEntry c = new ChatEntry("Asked ChatGPT:\n" + input, systemUser, 0, true);
        AddChatEntry(c);
        string a = await ChatGPTInterface.GetCompletion(input);
        ChatEntry d = new ChatEntry("Received from ChatGPT:\n" + a, systemUser, 0, true);
        AddChatEntry(d);
        string input2 = "Please summarize the following text and express it in the first person as if you observed this group of movie enthusiasts discussing. Use the fewest possible words and avoid discussing individual participants by name. \n";
        input2 += a;
        ChatEntry b = new ChatEntry("Asking ChatGPT:\n" + input2, systemUser, 0, true);
        AddChatEntry(b);
        // The second completion turns the first summary into a short first-person digest. Only
        // that digest goes into the receiving room; every prompt and reply is also mirrored to
        // room 0 as moderator-only.
        string output = await ChatGPTInterface.GetCompletion(input2);
        ChatEntry c2 = new ChatEntry(output, chatGPTUser, receiverRoom);
        AddChatEntry(c2);
        ChatEntry e = new ChatEntry("Received from ChatGPT:\n" + output, chatGPTUser, 0, true);
        AddChatEntry(e);
        Debug.Log("Finished Summarize");
      }
    }
  }

  /// <summary>
  /// The sync collections are readonly fields, so they are created here, and rooms starts as {0}.
  /// </summary>
  public GameStateInterface() {
    rooms = new List<int> { 0 };
    userLookup = new SyncDictionary<int, User>();
    chatLog = new SyncList<ChatEntry>();
  }
}
