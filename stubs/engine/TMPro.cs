// Stand-in for TextMeshPro: text that nothing draws.
using UnityEngine;

namespace TMPro {
  public class TMP_Text : Component {
    public string text = "";
  }

  public class TMP_InputField : Component {
    public string text = "";

    public void Select() { }

    public void ActivateInputField() { }
  }
}
