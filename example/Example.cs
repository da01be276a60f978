// Does the engine's part, as Unity would with the scene: builds the windows, the prefabs and the network manager,
// starts the host, runs frames, types text and presses keys.
// Usage: Example NAME[:moderator] ...; then lines "NAME: TEXT" or "NAME leaves" on standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;

/// <summary>
/// Keeps each person's window and connection under the name before any colon, which Enter and Show
/// look up.
/// </summary>
public class Example {
  public readonly Dictionary<string, HyperChatController> windows = new Dictionary<string, HyperChatController>();
  private readonly Dictionary<string, NetworkConnection> connections = new Dictionary<string, NetworkConnection>();

  public static void Main(string[] args) {
    Example example = new Example(args);
    Console.Write(example.ShowAll());
    string line;
    while ((line = Console.ReadLine()) != null) {
      example.Enter(line);
      Console.Write(example.ShowAll());
    }
  }

  public Example(params string[] people) {
    // Clears the static scene, so objects from an earlier Example in the process are not found.
    PlayerLoop.Reset();
    GameObject chatEntry = new GameObject("Chat Entry");
    ChatViewController chatView = chatEntry.AddComponent<ChatViewController>();
    chatView.userImage = chatEntry.AddComponent<Image>();
    chatView.text = chatEntry.AddComponent<TMP_Text>();
    // Taken out of the scene, so the prefab never runs frames or turns up in FindObjectOfType;
    // registered under its object name.
    Resources.Add(chatEntry);
    GameObject gameState = new GameObject("GameStateInterface");
    gameState.AddComponent<NetworkIdentity>();
    gameState.AddComponent<GameStateInterface>();
    Resources.Add(gameState);
    GameObject player = new GameObject("Player");
    player.AddComponent<NetworkIdentity>();
    player.AddComponent<Player>();
    NewNetworkManager manager = new GameObject("NetworkManager").AddComponent<NewNetworkManager>();
    manager.playerPrefab = Resources.Add(player);

    foreach (string person in people) {
      // "Ann:moderator" gives "Ann".
      string name = person.Split(':')[0];
      // Built before the connection starts: Player.OnStartLocalPlayer takes the last
      // HyperChatController in the scene, this newest window.
      windows[name] = BuildWindow(name);
      // The first person is the host, whose own connection has id 0.
      if (connections.Count == 0) {
        manager.StartHost();
        connections[name] = NetworkServer.connections[0];
      }
      else {
        connections[name] = manager.StartClient();
      }
      Settle();
      LoginController login = windows[name].GetComponentInChildren<LoginController>();
      login.nameField.text = name;
      // Only the exact suffix ":moderator" makes a moderator.
      login.moderatorToggle.isOn = person.EndsWith(":moderator");
      login.LogIn();
      // Lets work started by the login finish before the next person joins.
      Settle();
    }
  }

  private static HyperChatController BuildWindow(string name) {
    HyperChatController window = new GameObject(name).AddComponent<HyperChatController>();
    window.inputField = Child(window, "Input Field").AddComponent<TMP_InputField>();
    window.roomName = Child(window, "Room Name").AddComponent<TMP_Text>();
    MessageViewController messages = Child(window, "Messages").AddComponent<MessageViewController>();
    messages.content = Child(messages, "Content").transform;
    GameObject users = Child(window, "Users");
    users.AddComponent<UserListController>().text = users.AddComponent<TMP_Text>();
    Child(window, "Connecting Bar").AddComponent<ConnectingBarController>();
    GameObject panel = Child(window, "Login Panel");
    LoginController login = panel.AddComponent<LoginController>();
    login.nameField = panel.AddComponent<TMP_InputField>();
    login.moderatorToggle = panel.AddComponent<Toggle>();
    login.hyperChatController = window;
    return window;
  }

  /// <summary>
  /// SetParent appends to the parent's children, so hierarchy order follows creation order.
  /// </summary>
  private static GameObject Child(Component parent, string name) {
    GameObject child = new GameObject(name);
    child.transform.SetParent(parent.transform);
    return child;
  }

  // "NAME: TEXT" types TEXT into NAME's chat box and presses Return; "NAME leaves" closes NAME's window.
  public void Enter(string line) {
    if (line.EndsWith(" leaves")) {
      string name = line.Substring(0, line.Length - " leaves".Length);
      // Destroy acts at frame end, so a frame runs first and the window is out of the scene before
      // the disconnect.
      UnityEngine.Object.Destroy(windows[name].gameObject);
      PlayerLoop.RunFrame();
      connections[name].Disconnect();
      windows.Remove(name);
    }
    else {
      // The first ": " splits: "Ann: /all a: b" gives "Ann" and "/all a: b"; without one, colon is
      // -1 and Substring throws.
      int colon = line.IndexOf(": ");
      windows[line.Substring(0, colon)].inputField.text = line.Substring(colon + 2);
      // Down for the next frame only, which Settle runs.
      Input.Press(KeyCode.Return);
    }
    Settle();
  }

  // Runs frames until three in a row had nothing pending.
  public static void Settle() {
    // idle counts frames in a row after which nothing was pending, and a busy frame resets it:
    // busy, idle, idle, idle runs four frames; at least three always run, with no upper limit.
    for (int idle = 0; idle < 3; idle = PlayerLoop.busy ? 0 : idle + 1) {
      PlayerLoop.RunFrame();
      Thread.Sleep(1);
    }
  }

  /// <summary>
  /// A header "[name] room (users)", then each active chat entry under the window, indented, in
  /// hierarchy order.
  /// </summary>
  public string Show(string name) {
    HyperChatController window = windows[name];
    string users = window.GetComponentInChildren<UserListController>().text.text;
    IEnumerable<string> chat = window.GetComponentsInChildren<ChatViewController>().Select(o => "  " + o.text.text + "\n");
    return $"[{name}] {window.roomName.text} ({users})\n" + string.Concat(chat);
  }

  public string ShowAll() {
    return string.Concat(windows.Keys.Select(Show)) + "\n";
  }
}
