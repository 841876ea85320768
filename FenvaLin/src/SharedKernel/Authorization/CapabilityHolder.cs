namespace FenvaLin.SharedKernel.Authorization;

/// <summary>
/// Selects the IsGranted path: AnyUser always granted, Device never, others by role.
/// </summary>
public enum CapabilityHolder { Tenant, Platform, AnyUser, Device }
