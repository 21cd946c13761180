using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Checks a store receipt; each Verify run reports one final status through
/// VerificationStatusChanged.
/// </summary>
internal interface IReceiptVerifier
{
	event Action<UnverifiedPurchase, VerificationStatus> VerificationStatusChanged;

	UnverifiedPurchase CreatePurchase(string productID, Dictionary<string, string> info);

	IEnumerator Verify(UnverifiedPurchase purchaseToVerify);
}
