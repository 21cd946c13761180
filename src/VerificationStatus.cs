/// <summary>
/// Final result of a receipt verification.
/// </summary>
public enum VerificationStatus
{
	Verified,
	Unverified_Unreachable,
	Unverified_UntrustedComms,
	Unverified_BadReceipt
}
