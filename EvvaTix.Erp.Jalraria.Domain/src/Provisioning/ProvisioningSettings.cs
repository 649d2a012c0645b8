/*
 * Provisioning settings start at Version 1 with default general and email sections.
 */
using EvvaTix.Erp.Jalraria.Domain.Deduction;

namespace EvvaTix.Erp.Jalraria.Domain.Provisioning;

public class ProvisioningSettings
{
    public int Version { get; set; } = 1;

    public GeneralOptions General { get; set; } = new();

    public EmailOptions Email { get; set; } = new();
}
