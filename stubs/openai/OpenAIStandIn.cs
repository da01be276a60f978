// Stand-in for the OpenAI chat completions API (POST v1/chat/completions) on 127.0.0.1.
// It can't think: each answer is computed from the request, the number of lines of the last user message and its last line.
// Usage: OpenAIStandIn [PORT]  (default 5055)
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public static class OpenAIStandIn {
  public static void Main(string[] args) {
    int port = args.Length > 0 ? int.Parse(args[0]) : 5055;
    Start(port);
    Console.WriteLine($"Answering on http://127.0.0.1:{port}");
    Thread.Sleep(Timeout.Infinite);
  }

  public static HttpListener Start(int port) {
    HttpListener listener = new HttpListener();
    listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    listener.Start();
    Task.Run(async () => {
      while (listener.IsListening) Answer(await listener.GetContextAsync());
    });
    return listener;
  }

  private static void Answer(HttpListenerContext context) {
    HttpListenerResponse response = context.Response;
    if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/v1/chat/completions") {
      response.StatusCode = 404;
      response.Close();
      return;
    }
    // Unlike the real API, no Authorization header is checked and "stream" is ignored, so the
    // reply is never streamed; the answer also lacks the created and usage fields the real API
    // sends.
    JsonNode request = JsonNode.Parse(context.Request.InputStream);
    string message = (string)request["messages"].AsArray().Last(o => (string)o["role"] == "user")["content"];
    string[] lines = message.TrimEnd().Split('\n');
    JsonObject answer = new JsonObject {
      ["id"] = "stand-in",
      ["object"] = "chat.completion",
      ["model"] = (string)request["model"],
      ["choices"] = new JsonArray(new JsonObject {
        ["index"] = 0,
        ["finish_reason"] = "stop",
        ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = $"Lines: {lines.Length}. Last line: {lines.Last()}" }
      })
    };
    response.ContentType = "application/json";
    response.OutputStream.Write(Encoding.UTF8.GetBytes(answer.ToJsonString()));
    response.Close();
  }
}
