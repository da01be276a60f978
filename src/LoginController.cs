/*
 * Builds a User from the panel's name and moderator toggle with a random colour, hands it to the
 * window's Init, then hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoginController : MonoBehaviour {
  public TMP_InputField nameField;
  public Toggle moderatorToggle;
  public HyperChatController hyperChatController;

  // called by the panel's log-in button
  public void LogIn() {
    UserType userType = moderatorToggle.isOn ? UserType.Moderator : UserType.Participant;
    hyperChatController.Init(new User(nameField.text, Random.ColorHSV(), userType));
    gameObject.SetActive(false);
  }
}
