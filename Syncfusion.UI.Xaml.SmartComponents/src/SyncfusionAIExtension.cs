using Microsoft.Extensions.DependencyInjection;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>
    /// The services the smart components resolve their <see cref="IChatInferenceService"/> from; the
    /// host registers its service here before the controls send a request.
    /// </summary>
    public static class SyncfusionAIExtension
    {
        public static IServiceCollection Services { get; } = new ServiceCollection();
    }
}
