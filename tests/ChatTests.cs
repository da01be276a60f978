using UnityEngine;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ChatTests {
  [Fact]
  public void JoiningAndLogInListEveryoneInEveryWindow() {
    Example example = new Example("Ann:moderator", "Bob", "Cid");
    foreach (string name in example.windows.Keys) {
      Assert.StartsWith($"[{name}] Global Room (Ann, Bob, Cid)", example.Show(name));
      Assert.Null(example.windows[name].GetComponentInChildren<ConnectingBarController>());
    }
  }

  [Fact]
  public void ChatShowsInEveryWindowOfTheRoomAndAnEmptyBoxSendsNothing() {
    Example example = new Example("Ann:moderator", "Bob");
    example.Enter("Bob: hello");
    example.Enter("Ann: ");
    Assert.Equal("[Ann] Global Room (Ann, Bob)\n  <b>Bob:</b> hello\n", example.Show("Ann"));
    Assert.Equal("[Bob] Global Room (Ann, Bob)\n  <b>Bob:</b> hello\n", example.Show("Bob"));
  }

  [Fact]
  public void LeavingTakesTheNameOffTheOtherLists() {
    Example example = new Example("Ann", "Bob", "Cid");
    example.Enter("Cid leaves");
    Assert.StartsWith("[Ann] Global Room (Ann, Bob)", example.Show("Ann"));
    Assert.StartsWith("[Bob] Global Room (Ann, Bob)", example.Show("Bob"));
  }
}
