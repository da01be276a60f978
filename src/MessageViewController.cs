/*
 * Keeps a scroll view's rows in step with a list of chat entries. RedrawChat reuses the existing
 * row objects. It spawns rows from the "Chat Entry" resource prefab when there are too few and
 * destroys the extras when there are too many, then rewrites every row in order. Start must load
 * the prefab before any row is added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageViewController : MonoBehaviour {
  public Transform content;

  List<ChatEntry> messages = new List<ChatEntry>();
  GameObject chatEntryPrefab;

  // Start is called before the first frame update
  void Start() {
    chatEntryPrefab = (GameObject)Resources.Load("Chat Entry");
  }

  // Update is called once per frame
  void Update() {

  }

  public void AddChat(ChatEntry c, bool redraw = true) {
    messages.Add(c);
    GameObject g = Instantiate(chatEntryPrefab, content);
    g.GetComponent<ChatViewController>().SetChatMessage(c);
    if (redraw) {
      ForceRedraw();
    }
  }

  private void ForceRedraw() {
    LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
  }

  public void ClearChat() {
    foreach (Transform child in content) {
      Destroy(child.gameObject);
    }
  }

  public void RedrawChat(List<ChatEntry> entries) {
    // Placeholder rows get a blank entry with a new User so SetChatMessage has a user to read; the
    // loop below overwrites them.
    ChatEntry blankChat = new ChatEntry();
    blankChat.user = new User();
    //Add or remove messages from content until content list is same size as list
    int missing = entries.Count - content.childCount;
    for (int i = 0; i < missing; i++) {
      AddChat(blankChat, true);
    }
    // With 5 rows and 3 entries, the last two children are destroyed.
    for (int i = 0; i < content.childCount - entries.Count; i++) {
      Destroy(content.GetChild(content.childCount - 1 - i).gameObject);
    }
    ChatViewController[] children = content.GetComponentsInChildren<ChatViewController>();
    for (int i = 0; i < entries.Count; i++) {
      children[i].SetChatMessage(entries[i]);
    }
    ForceRedraw();
  }
}
