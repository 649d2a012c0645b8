/*
 * An immutable record pairing a payroll code with its description and type.
 */
using System;

namespace EvvaTix.Erp.Jalraria.Application.Integration;

public sealed record ExternalPayrollCodeDto(string Code, string Description, string Type);
