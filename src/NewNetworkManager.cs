using UnityEngine;
using Mirror;

public class NewNetworkManager : NetworkManager {

  public GameStateInterface gameState;

  public override void OnValidate() {
    base.OnValidate();
  }

  public override void Awake() {
    base.Awake();
    networkAddress = "localhost"; //default to localhost. can be changed with command line, do not edit in-editor
  }

  public override void Start() {
    // called after Awake
    base.Start();
  }

  public override void LateUpdate() {
    // called after Update
    base.LateUpdate();
    if (Time.frameCount % 100 == 0) {
      Debug.Log($"NewNetworkManager is working, {(int)Time.fixedTime} seconds in, {Time.frameCount} frames");
    }
  }

  public override void OnDestroy() {
    // called on GameObject destroyed
    base.OnDestroy();
  }

  public override void ConfigureHeadlessFrameRate() {
    // called from Awake, not sure when
    base.ConfigureHeadlessFrameRate();
  }

  public override void OnApplicationQuit() {
    // called on app quit
    base.OnApplicationQuit();
  }

  public override void ServerChangeScene(string newSceneName) {
    // needed for ServerChangeScene events to trigger
    // In base, its "NetworkManager.IsSceneActive(newSceneName): CanSetDontDestroyOnLoad()"
    base.ServerChangeScene(newSceneName);
  }

  public override void OnServerChangeScene(string newSceneName) {
    // Called By ServerManager right before server switches to newSceneName.

  }

  public override void OnServerSceneChanged(string sceneName) {
    // Called By ServerManager after server has changed scene. Optional call for server.
  }

  public override void OnClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling) {
    // Called By ClientManager when client has begun a scene change as ordered by server. Not sure when this is used yet, if ever.
  }

  public override void OnClientSceneChanged() {
    // Called By ClientManager after client has changed scene. Sets client to ready by default.
    base.OnClientSceneChanged();
  }

  // -- Server Level Callbacks ----------------------------------------------------

  public override void OnServerConnect(NetworkConnection conn) {
    // Called when a client connects to the server, after initializing connection scene and object.
    Debug.Log($"New connection to server detected: ID={conn.connectionId}");
  }

  public override void OnServerReady(NetworkConnection conn) {
    // Called By ServerManager when a client is set to ready and has loaded the scene, which I THINK happens automatically now.
    base.OnServerReady(conn);
    Debug.Log($"Client called READY: ID={conn.connectionId}");
  }

  public override void OnServerAddPlayer(NetworkConnection conn) {
    // Is called when a client has joined the server and is ready. Adds new player to server.
    Transform startPos = GetStartPosition();
    GameObject player = startPos != null
        ? Instantiate(playerPrefab, startPos.position, startPos.rotation)
        : Instantiate(playerPrefab);

    player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
    NetworkServer.AddPlayerForConnection(conn, player);
    Debug.Log($"New player connected to Server: ID={conn.connectionId}");
    gameState.ConnectUser(conn);
  }

  public override void OnServerDisconnect(NetworkConnection conn) {
    // Called when a client is disconnected from the server.
    Debug.Log($"Disconnecting player from Server: ID={conn.connectionId}");
    base.OnServerDisconnect(conn);
    Debug.Log($"Player disconnected from Server: ID={conn.connectionId}");
    gameState.DisconnectUser(conn.connectionId);
  }

  public override void OnServerError(NetworkConnection conn, System.Exception exception) {
    // Is called when an exception is thrown from the transport layer on the server.
    Debug.Log($"Transport exception detected: \n " +
        $"Connection details: ID={conn.connectionId} \n\n" +
        $"Exception details: \n message: {exception.Message}, \n source: {exception.Source}, \n data: {exception.Data}, \n trace: {exception.StackTrace}");
  }

  // -- Client Callbacks ----------------------------------------------------------
  // These don't really get used because we don't have a way to sync between server and client BUT
  // there is the unsolved problem of sending a message ID to each client, which we can solve.

  public override void OnClientConnect() {
    base.OnClientConnect();
  }

  public override void OnClientDisconnect() {
    base.OnClientDisconnect();
  }

  public override void OnClientNotReady() {

  }

  public override void OnClientError(System.Exception exception) {
    Debug.Log(exception);
  }

  // -- Start & Stop --------------------------------------------------------------

  public override void OnStartHost() {
    // First Callback
  }

  public override void OnStartServer() {
    CreateGameStateInterface();
    RegisterHandlers();
  }

  public override void OnStartClient() {
    // We can't register these handlers until we receive confirmation we are connected.
  }

  public override void OnStopHost() {

  }

  public override void OnStopServer() {

  }

  public override void OnStopClient() {
    // Callback after network stop completes on client
  }

  private void CreateGameStateInterface() {
    if (GameObject.Find("GameStateInterface(Clone)") != null) {
      Debug.Log($"GameStateInterface already created.");
      gameState = GameObject.Find("GameStateInterface(Clone)").GetComponent<GameStateInterface>();
      return;
    }
    GameObject g = Resources.Load<GameObject>("GameStateInterface");
    gameState = Instantiate(g).GetComponent<GameStateInterface>();
    NetworkServer.Spawn(gameState.gameObject);
    Debug.Log($"Created New Game State Interface: {gameState}");
  }

  private void RegisterHandlers() {
    Debug.Log("Registered Message Handlers on Server");
  }
}
