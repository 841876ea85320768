/*
 * Three operator decision values with explicit numbers 0, 1, 2.
 */
namespace FenvaLin.Billing.Entities;

public enum OperatorDecision { WindowExtended = 0, CustomerContacted = 1, NoAction = 2 }
