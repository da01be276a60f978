// Stand-in for Mirror, in one process: the host's server and every client share its objects, as a host's own client
// does in Mirror, so commands and RPCs are plain calls. Only the members that the scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror {
  public class SyncVarAttribute : Attribute { }

  public class CommandAttribute : Attribute { }

  public class ClientRpcAttribute : Attribute { }

  public enum SceneOperation { Normal, LoadAdditive, UnloadAdditive }

  public class SyncList<T> : List<T> { }

  public class SyncDictionary<TKey, TValue> : Dictionary<TKey, TValue> {
    public void Add(KeyValuePair<TKey, TValue> item) {
      Add(item.Key, item.Value);
    }
  }

  public class NetworkIdentity : Component { }

  public class NetworkBehaviour : MonoBehaviour {
    public bool isServer => NetworkServer.active;

    public virtual void OnStartLocalPlayer() { }
  }

  public class NetworkConnection {
    public readonly int connectionId;
    public NetworkIdentity identity;

    public NetworkConnection(int connectionId) {
      this.connectionId = connectionId;
    }

    // The client leaves.
    public void Disconnect() {
      NetworkServer.connections.Remove(connectionId);
      NetworkManager.singleton.OnServerDisconnect(this);
      NetworkManager.singleton.OnClientDisconnect();
    }
  }

  public static class NetworkServer {
    public static bool active;
    public static readonly Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();

    // Every client already shares the server's objects.
    public static void Spawn(GameObject obj) { }

    // Each client's player is its local player.
    public static void AddPlayerForConnection(NetworkConnection conn, GameObject player) {
      conn.identity = player.GetComponent<NetworkIdentity>();
      // Runs at once, inside the server's add-player call; Mirror calls OnStartLocalPlayer on the
      // owning client only, after that client receives the spawn.
      foreach (NetworkBehaviour behaviour in conn.identity.GetComponentsInChildren<NetworkBehaviour>()) behaviour.OnStartLocalPlayer();
    }
  }

  public class NetworkManager : MonoBehaviour {
    public static NetworkManager singleton;
    public GameObject playerPrefab;
    public string networkAddress = "localhost";
    private int nextConnectionId;

    public virtual void OnValidate() { }

    public virtual void Awake() {
      singleton = this;
      ConfigureHeadlessFrameRate();
    }

    public virtual void Start() { }

    public virtual void LateUpdate() { }

    public virtual void OnDestroy() { }

    public virtual void ConfigureHeadlessFrameRate() { }

    public virtual void OnApplicationQuit() { }

    public virtual void ServerChangeScene(string newSceneName) { }

    public virtual void OnServerChangeScene(string newSceneName) { }

    public virtual void OnServerSceneChanged(string sceneName) { }

    public virtual void OnClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling) { }

    public virtual void OnClientSceneChanged() { }

    public virtual void OnServerConnect(NetworkConnection conn) { }

    public virtual void OnServerReady(NetworkConnection conn) { }

    public virtual void OnServerAddPlayer(NetworkConnection conn) {
      NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab));
    }

    public virtual void OnServerDisconnect(NetworkConnection conn) {
      Destroy(conn.identity.gameObject);
    }

    public virtual void OnServerError(NetworkConnection conn, Exception exception) { }

    public virtual void OnClientConnect() { }

    public virtual void OnClientDisconnect() { }

    public virtual void OnClientNotReady() { }

    public virtual void OnClientError(Exception exception) { }

    public virtual void OnStartHost() { }

    public virtual void OnStartServer() { }

    public virtual void OnStartClient() { }

    public virtual void OnStopHost() { }

    public virtual void OnStopServer() { }

    public virtual void OnStopClient() { }

    public Transform GetStartPosition() {
      // Always null here; Mirror returns a registered start position when one exists.
      return null;
    }

    // Starts the server and joins the host's own client, connection 0.
    public void StartHost() {
      NetworkServer.active = true;
      NetworkServer.connections.Clear();
      OnStartServer();
      OnStartHost();
      StartClient();
    }

    // Joins one more client to this process's server.
    public NetworkConnection StartClient() {
      NetworkConnection conn = new NetworkConnection(nextConnectionId++);
      NetworkServer.connections[conn.connectionId] = conn;
      OnStartClient();
      OnServerConnect(conn);
      OnServerReady(conn);
      OnServerAddPlayer(conn);
      OnClientConnect();
      return conn;
    }
  }
}
