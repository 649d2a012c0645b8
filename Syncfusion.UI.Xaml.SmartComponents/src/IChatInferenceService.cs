using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.AI;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>
    /// Defines methods for chat inference services that generate responses based on chat messages.
    /// </summary>
    public interface IChatInferenceService
    {
        /// <summary>
        /// Asynchronously generates a response from the chat messages.
        /// </summary>
        /// <param name="chatMessages">A list of chat messages to generate a response from.</param>
        /// <returns>A task that resolves to a string response representing the generated chat response.</returns>
        Task<string> GenerateResponseAsync(List<ChatMessage> chatMessages);
    }
}
