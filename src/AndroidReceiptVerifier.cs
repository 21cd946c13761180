/*
 * Verifies an Android purchase token against a remote service inside a Unity coroutine and reports
 * the outcome through VerificationStatusChanged. CreatePurchase turns the store's extra info into
 * an UnverifiedPurchase. Verify derives a request key and POSTs the product, device and token as
 * JSON. It parses the reply with VerifyResponse and checks that the reply echoes the same
 * transaction and product. Finally it compares the reply's signature with one computed from a
 * second derived key. Each failing check raises the event with its own status and ends the
 * coroutine, so a completed run raises the event once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using LitJson;

using Soomla;
using Soomla.Store;

using Debug = UnityEngine.Debug;

internal class AndroidReceiptVerifier : IReceiptVerifier
{
    /// <summary>
    /// Shape of the verification server's JSON reply, filled by LitJson from matching field names;
    /// sig holds the server's signature and error holds a failure text.
    /// </summary>
    private struct VerificationObject
    {
        public string sig;
        public string transaction;
        public string product;
        public string error;

        /// <summary>
        /// Returned when the reply cannot be parsed; its sig is null, so IsEmpty is true and
        /// IsError is false, which sends it to the bad-receipt branch in Verify.
        /// </summary>
        public static readonly VerificationObject s_empty = new VerificationObject();
        public bool IsEmpty { get { return String.IsNullOrEmpty(sig);} }
        public bool IsError { get { return !String.IsNullOrEmpty(error); } }
    }

    public event Action<UnverifiedPurchase, VerificationStatus> VerificationStatusChanged;

    public AndroidReceiptVerifier()
    {
        
    }

    public UnverifiedPurchase CreatePurchase(string productID, Dictionary<string, string> info)
    {
        // Only the store's purchaseToken becomes the transaction ID; if that key is missing, the
        // dictionary indexer throws KeyNotFoundException.
        return new UnverifiedPurchase
        {
            ProductID = productID,
            PurchaseTime = DateTime.Now,
            TransactionID = info["purchaseToken"],
        };
    }

    public IEnumerator Verify(UnverifiedPurchase purchaseToVerify)
    {
        // The key text is joined from two literals after character substitutions, then reversed
        // and Base64-decoded as UTF-8 below; changing any step changes the key bytes.
        string sigCommunicationKey =
@"KEYPLACEHOLDER"
.Replace("7", "9") +
@"ANDROIDSIGNKEY"
.Replace("h", "r");

        char[] charArray = sigCommunicationKey.ToCharArray();
        Array.Reverse(charArray);
        string reversedsigCommunicationKey = new string(charArray);

        /// in this order!
        string sigKey = Encoding.UTF8.GetString(Convert.FromBase64String(reversedsigCommunicationKey));
        // The same device ID goes into the request JSON and into both signed strings, so the
        // request and reply signatures depend on it.
        string devID = GameManager.Instance.info.OriginalUserID;
        string requestData =
                String.Format("{{\"prod-id\":\"{0}\",\"device\":\"{1}\",\"token\":\"{2}\"}}",
                purchaseToVerify.ProductID,
                devID,
                purchaseToVerify.TransactionID);
        Dictionary<string, string> headers = new Dictionary<string, string> { { "CONTENT-TYPE", "application/json" } };
        // Signs the device ID followed by the transaction ID and puts the result in the URL path;
        // the final check signs the same string with the server key.
        string requestSig = Utils.ComputeHashSignature(sigKey, devID + purchaseToVerify.TransactionID);
        string url = "http://kvs.store-verify.example/kvs/skav2receipt_bb_" + requestSig;

        Debug.Log("to url " + url);
        
        Debug.Log("content: " + requestData);
        // Passing a body makes WWW send a POST, and yielding it suspends the coroutine until the
        // request finishes or fails.
        WWW verifyRequest = new WWW(url, Encoding.UTF8.GetBytes(requestData), headers);
        yield return verifyRequest;

        Debug.Log("got response \"" + verifyRequest.text + "\" err:\"" + verifyRequest.error + "\"");
        // A transport failure is reported as unreachable, which keeps it apart from a server that
        // answered with an error.
        if (verifyRequest.error != null)
        {
            Debug.LogError("Error reaching verify server with: " + verifyRequest.error);
            VerificationStatusChanged(purchaseToVerify, VerificationStatus.Unverified_Unreachable);
            yield break;
        }

        VerificationObject verResponse = VerifyResponse(verifyRequest.text);
        if (verResponse.IsError)
        {
            Debug.LogError("Error from verify server with: " + verResponse.error);
            VerificationStatusChanged(purchaseToVerify, VerificationStatus.Unverified_UntrustedComms);
            yield break;
        }

        // Stops a valid reply for a different purchase from being accepted for this one.
        bool isMatchingDetails = verResponse.transaction == purchaseToVerify.TransactionID && verResponse.product == purchaseToVerify.ProductID;
        if (verResponse.IsEmpty || !isMatchingDetails)
        {
            Debug.LogError("verify failed for transaction");
            VerificationStatusChanged(purchaseToVerify, VerificationStatus.Unverified_BadReceipt);
            yield break;
        }

        // Second key, derived by the same substitute, reverse and decode steps from other
        // literals; it checks the signature the server put in its reply.
        string sigServerKey =
@"KEYPLACEHOLDER"
.Replace("a", "=") +
@"ANDROIDSERVKEY"
.Replace("u", "b");

        charArray = sigServerKey.ToCharArray();
        Array.Reverse(charArray);
        reversedsigCommunicationKey = new string(charArray);

        string serverKey = Encoding.UTF8.GetString(Convert.FromBase64String(reversedsigCommunicationKey));
        string expectedSig = Utils.ComputeHashSignature(serverKey, devID + purchaseToVerify.TransactionID);
        if (verResponse.sig != expectedSig)
        {
            Debug.LogError("Invalid verify sig for transaction");
            VerificationStatusChanged(purchaseToVerify, VerificationStatus.Unverified_UntrustedComms);
            yield break;
        }

        VerificationStatusChanged(purchaseToVerify, VerificationStatus.Verified);
    }

    /// <summary>
    /// Any mapping exception is logged and turned into s_empty rather than escaping into the
    /// coroutine.
    /// </summary>
    private VerificationObject VerifyResponse(string responseText)
    {
        try
        {
            VerificationObject verObject = JsonMapper.ToObject<VerificationObject>(responseText);
            return verObject;
        }
        catch (Exception err)
        {
            Debug.LogError("cannot map receipt response " + err.ToString());
            return VerificationObject.s_empty;
        }
    }
}
