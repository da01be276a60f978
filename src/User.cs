/*
 * Serializable user record: name, colour, role, room number and ID string; the parameterless
 * constructor keeps the defaults, empty strings, participant role and room 0.
 */
using System;
using UnityEngine;

public enum UserType { Participant, Moderator, System }

[Serializable]
public class User {
  public string username = "";
  public Color color;
  public UserType userType = UserType.Participant;
  public int room;
  public string uniqueID = "";

  public User() { }

  public User(string username, Color color, UserType userType) {
    this.username = username;
    this.color = color;
    this.userType = userType;
  }
}
