/*
 * Serializable chat message with sender, room number and a modOnly flag; only moderators see
 * modOnly entries.
 */
using System;
using UnityEngine;

[Serializable]
public class ChatEntry {
  public User user;
  public int room;
  public string message = "";
  public bool modOnly = true;

  public ChatEntry() { }

  public ChatEntry(string message, User user, int room, bool modOnly = false) {
    this.message = message;
    this.user = user;
    this.room = room;
    this.modOnly = modOnly;
  }
}
