/*
 * Fills one chat row: tints the avatar with the sender's colour, writes a bold name and the
 * message, then rebuilds the layout immediately.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatViewController : MonoBehaviour {
	public Image userImage;
	public TMP_Text text;

	private ChatEntry chat;

	public void SetChatMessage(ChatEntry c) {
		this.chat = c;
		userImage.color = chat.user.color;
		text.text = "<b>" + chat.user.username + ":</b> " + chat.message;
		LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
	}
}
