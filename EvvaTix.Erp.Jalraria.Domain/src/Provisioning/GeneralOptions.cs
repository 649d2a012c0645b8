/*
 * General application options: update check and configuration validation at startup default on,
 * start with Windows defaults off, and both request recipients start empty.
 */
using EvvaTix.Erp.Jalraria.Domain.Deduction;

namespace EvvaTix.Erp.Jalraria.Domain.Provisioning;

public sealed class GeneralOptions
{
    public bool CheckUpdatesOnStartup { get; set; } = true;

    public bool StartWithWindows { get; set; } = false;

    public bool ValidateConfigurationOnStartup { get; set; } = true;

    /// <summary>
    /// Empty until a caller sets it, as PlatformSettings does.
    /// </summary>
    public string ActivationRequestRecipient { get; set; } = "";
    public string SupportRequestRecipient { get; set; } = ""; // destek mesajı alacak e-posta

}
