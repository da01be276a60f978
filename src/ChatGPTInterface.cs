/*
 * Sends one prompt to an OpenAI-compatible chat completion endpoint and returns the text of the
 * first choice. GetService builds a new client for each call, and the OPENAI_BASE_DOMAIN
 * environment variable can redirect it. GetCompletion pairs a fixed system message with the prompt
 * and disposes the client when it is done. An unsuccessful result becomes an HttpRequestException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Mirror;
using System.Net.Http;
using Betalgo.Ranul.OpenAI.ObjectModels;
using Betalgo.Ranul.OpenAI.ObjectModels.RequestModels;
using Betalgo.Ranul.OpenAI.ObjectModels.SharedModels;
using Betalgo.Ranul.OpenAI.Managers;
using Betalgo.Ranul.OpenAI;
using Betalgo.Ranul.OpenAI.Interfaces;
using System.Linq;

public class ChatGPTInterface {
  public static OpenAIService GetService() {
    OpenAIOptions options = new OpenAIOptions() {
      ApiKey = "YOUR_OPENAI_API_KEY"
    };
    string baseDomain = System.Environment.GetEnvironmentVariable("OPENAI_BASE_DOMAIN"); //e.g. a stand-in of the API
    // The domain is overridden only when the variable is set; otherwise the library's default
    // domain stays.
    if (baseDomain != null) {
      options.BaseDomain = baseDomain;
    }
    return new OpenAIService(options);
  }

  public static async Task<string> GetCompletion(string s) {
    Debug.Log("Beginning Completion");
    using OpenAIService service = GetService();
    IChatCompletionService chatService = service.ChatCompletion;
    var completionResult = await chatService.CreateCompletion(new ChatCompletionCreateRequest() {
      Messages = new List<ChatMessage>()
      {
          ChatMessage.FromSystem("You are a helpful assistant."),
          ChatMessage.FromUser(s)
      },
      Model = Models.ChatGpt3_5Turbo,
      MaxTokens = 1000
    });
    if (completionResult.Successful) {
      Debug.Log("Received response: " + completionResult.Choices.First().Message.Content);
      return completionResult.Choices.First().Message.Content;
    }
    else {
      // Callers get an exception rather than an error string, so a failure surfaces at their
      // await.
      throw new HttpRequestException($"Not completed: {completionResult.Error.Code} {completionResult.Error.Message}");
    }
  }

}
