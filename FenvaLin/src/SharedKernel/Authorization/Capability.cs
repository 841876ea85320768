namespace FenvaLin.SharedKernel.Authorization;

/// <summary>A named right and who may hold it; equal by value, so it keys CapabilityGrants.Roles.</summary>
public sealed record Capability(string Name, CapabilityHolder Holder);
