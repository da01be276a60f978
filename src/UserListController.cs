/*
 * Shows the given names in its text, joined by comma and space.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UserListController : MonoBehaviour {
  public TMP_Text text;

  public void SetUsernames(List<string> names) {
    text.text = string.Join(", ", names);
  }
}
