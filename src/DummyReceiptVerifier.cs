/*
 * Waits about one second, then reports every purchase as Verified. Purchase creation goes to the
 * verifier that ReceiptVerifierFactory returns, which reads the Android purchaseToken key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Soomla.Store;

using UnityEngine;

internal class DummyReceiptVerifier : IReceiptVerifier
{
    public event Action<UnverifiedPurchase, VerificationStatus> VerificationStatusChanged;

    private static float s_simulatedLatency = 1f;

    public DummyReceiptVerifier()
    {

    }

    public UnverifiedPurchase CreatePurchase(string productID, Dictionary<string, string> info)
    {
        return ReceiptVerifierFactory.Create().CreatePurchase(productID, info);
    }

    public IEnumerator Verify(UnverifiedPurchase purchaseToVerify)
    {
        // Unscaled time keeps the delay running while Time.timeScale is zero.
        float endTime = Time.unscaledTime + s_simulatedLatency;
        while (Time.unscaledTime < endTime)
        {
            yield return null;
        }

        VerificationStatus nextResult = VerificationStatus.Verified;
        VerificationStatusChanged(purchaseToVerify, nextResult);
    }
}
