using System;
using System.Net;
using System.Net.Sockets;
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
      // GetComponentInChildren skips inactive objects, so null means no active connecting bar is
      // left.
      Assert.Null(example.windows[name].GetComponentInChildren<ConnectingBarController>());
    }
  }

  [Fact]
  public void ChatShowsInEveryWindowOfTheRoomAndAnEmptyBoxSendsNothing() {
    Example example = new Example("Ann:moderator", "Bob");
    example.Enter("Bob: hello");
    // Types an empty message; Ann's view shows only Bob's line.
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

  [Fact]
  public void BreakoutSplitsParticipantsIntoRoomsUntilItEnds() {
    Example example = new Example("Ann:moderator", "Bob", "Cid");
    example.Enter("Ann: /breakout 2");
    example.Enter("Bob: in one");
    example.Enter("Ann: /all hello rooms");
    Assert.Equal("[Ann] Global Room (Ann)\n  <b>Ann:</b> hello rooms\n", example.Show("Ann"));
    // With two rooms Bob went to Room 1 and Cid to Room 2, each greeted by System, while Ann
    // stayed in the Global Room; the /all line reached all three.
    Assert.Equal("[Bob] Room 1 (Bob)\n  <b>System:</b> Welcome to Chat Room 1\n  <b>Bob:</b> in one\n  <b>Ann:</b> hello rooms\n", example.Show("Bob"));
    Assert.Equal("[Cid] Room 2 (Cid)\n  <b>System:</b> Welcome to Chat Room 2\n  <b>Ann:</b> hello rooms\n", example.Show("Cid"));
    example.Enter("Ann: /endbreakout");
    example.Enter("Ann: /addrooms 1");
    example.Enter("Ann: /rooms");
    // Room 1 keeps its welcome, Bob's line and the broadcast; Room 0 holds only the broadcast.
    Assert.Contains("ROOMS LIST\n -Room 0: 3 users, 1 messages\n -Room 1: 0 users, 3 messages\n", example.Show("Ann"));
    Assert.Equal("[Cid] Global Room (Ann, Bob, Cid)\n  <b>Ann:</b> hello rooms\n", example.Show("Cid"));
  }

  [Fact]
  public void NoRoomsOrAParticipantsCommandMoveNobody() {
    Example example = new Example("Ann:moderator", "Bob");
    example.Enter("Ann: /breakout 0");
    example.Enter("Bob: /breakout 2");
    // Neither command moved anyone, and Bob's reaches the room as plain chat.
    Assert.Equal("[Bob] Global Room (Ann, Bob)\n  <b>Bob:</b> /breakout 2\n", example.Show("Bob"));
  }

  [Fact]
  public void ChatGPTCarriesEachRoomsTalkToTheNextAndSummarisesARoom() {
    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
    probe.Stop();
    using HttpListener server = OpenAIStandIn.Start(port);
    Environment.SetEnvironmentVariable("OPENAI_BASE_DOMAIN", $"http://127.0.0.1:{port}");
    Example example = new Example("Ann:moderator", "Bob", "Cid");
    example.Enter("Ann: /breakout 2");
    example.Enter("Bob: I liked the ending");
    example.Enter("Cid: too long");
    example.Enter("Ann: /propagate");
    // The reply contains an earlier reply ending in Bob's line, so Cid's Room 2 receives talk
    // carried from Room 1, and Bob's room gets Cid's.
    Assert.EndsWith("<b>ChatGPT 3.5:</b> Lines: 2. Last line: Lines: 2. Last line: Bob: I liked the ending\n", example.Show("Cid"));
    Assert.EndsWith("<b>ChatGPT 3.5:</b> Lines: 2. Last line: Lines: 2. Last line: Cid: too long\n", example.Show("Bob"));
    example.Enter("Ann: /endbreakout");
    example.Enter("Ann: /summarize 1");
    example.Enter("Ann: /test");
    string question = "The Los Angeles Dodgers won the World Series in 2020. Where was it played?";
    string shown = $"  <b>ChatGPT 3.5:</b> Lines: 2. Last line: Bob: I liked the ending\n  <b>System:</b> {question}\n  <b>ChatGPT 3.5:</b> Lines: 1. Last line: {question}\n";
    Assert.Equal("[Bob] Global Room (Ann, Bob, Cid)\n" + shown, example.Show("Bob"));
    // Only Ann's window also shows the text ending in "conflicting views:" and Bob's line ahead of
    // the shared lines.
    Assert.EndsWith("conflicting views: \nBob: I liked the ending\n\n" + shown, example.Show("Ann"));
  }
}
