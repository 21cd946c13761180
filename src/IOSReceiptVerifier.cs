/*
 * Verifies an iOS purchase by sending the app's receipt file to a remote service from a Unity
 * coroutine, and reports the outcome through VerificationStatusChanged. CreatePurchase loads the
 * receipt file named in the store info and stores its contents Base64-encoded. Verify signs the
 * token plus device ID with a derived request key and POSTs the signature, device and receipt as
 * JSON. It reads the reply through IsVerified and checks the echoed product and transaction.
 * Finally it compares the reply signature with one made from a second derived key over the same
 * string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Soomla.Store;

using UnityEngine;

internal class IOSReceiptVerifier : IReceiptVerifier
{
    public event Action<UnverifiedPurchase, VerificationStatus> VerificationStatusChanged;

    public IOSReceiptVerifier()
    {

    }

    public UnverifiedPurchase CreatePurchase(string productID, Dictionary<string, string> info)
    {
        string receipt = info["receipt"];
        string path = receipt.Replace("file://", string.Empty);
        byte[] receiptData = System.IO.File.ReadAllBytes(path);
        string receiptBase64 = Convert.ToBase64String(receiptData);

        return new UnverifiedPurchase
        {
            ProductID = productID,
            PurchaseTime = DateTime.Now,
            TransactionID = info["token"],
            Receipt = receiptBase64,
        };
    }

    public IEnumerator Verify(UnverifiedPurchase purchaseToVerify)
    {
        string recContents = purchaseToVerify.Receipt;
        string token = purchaseToVerify.TransactionID;
        string devID = GameManager.Instance.info.OriginalUserID;

        string sigKey =
@"KEYPLACEHOLDER"
.Replace("B", "=") +
@"IOSREQUESTSKEY"
.Replace("C", "A");
        char[] charArray = sigKey.ToCharArray();
        Array.Reverse(charArray);
        string reversedsigKey = new string(charArray);
        string key = Encoding.UTF8.GetString(Convert.FromBase64String(reversedsigKey));

        // The token comes before the device ID here, the reverse of the order in the Android
        // verifier's signed string.
        string sig = Utils.ComputeHashSignature(key, token + devID);
        string requestData =
                String.Format("{{\"ttm-sig\":\"{0}\",\"ttm-device\":\"{1}\",\"receipt-data\":\"{2}\"}}",
                sig,
                devID,
                recContents);

        Dictionary<string, string> headers = new Dictionary<string, string> { { "CONTENT-TYPE", "application/json" } };
		string url = "http://kvs.store-verify.example/kvs/skireceiptbb_" + token;

        WWW www = new WWW(url, Encoding.UTF8.GetBytes(requestData), headers);
        yield return www;

        if (www.error != null)
        {
            // A 403 means the server was reached but refused the request, so it counts as
            // untrusted communication; any other error text counts as unreachable.
            bool isServerError = www.error.StartsWith("403");

            var res = (isServerError ? VerificationStatus.Unverified_UntrustedComms : VerificationStatus.Unverified_Unreachable);
            if (isServerError)
                Debug.LogError("Error talking to verify server: " + www.error);
            else
                Debug.LogError("Error reaching verify server: " + www.error);
            VerificationStatusChanged(purchaseToVerify, res);
            yield break;
        }

        string resultSig, resultProductID, resultTransactionID;
        bool isVerifiedReceipt = IsVerified(www.text, out resultSig, out resultProductID, out resultTransactionID);
        if (!isVerifiedReceipt)
        {
            Debug.LogError("verify failed for transaction, error: " + www.error);
            VerificationStatusChanged(purchaseToVerify, VerificationStatus.Unverified_BadReceipt);
            yield break;
        }

        // The reply must name this exact product and transaction; otherwise it is treated as
        // untrusted.
        if (resultProductID != purchaseToVerify.ProductID || resultTransactionID != purchaseToVerify.TransactionID)
        {
            Debug.Log("Invalid verification for transaction J");
            VerificationStatusChanged(purchaseToVerify, VerificationStatus.Unverified_UntrustedComms);
            yield break;
        }

        // Response key, derived by the same substitute, reverse and Base64 steps as the request
        // key.
        string verifySigKey =
@"KEYPLACEHOLDER"
.Replace("B", "=") +
@"IOSRESPONSEKEY"
.Replace("Z", "w");

        charArray = verifySigKey.ToCharArray();
        Array.Reverse(charArray);
        reversedsigKey = new string(charArray);

        string verSigKey = Encoding.UTF8.GetString(Convert.FromBase64String(reversedsigKey));
        string expectedSig = Utils.ComputeHashSignature(verSigKey, token + devID);
        if (expectedSig != resultSig)
        {
            Debug.LogError("Invalid verify for transaction D");
            VerificationStatusChanged(purchaseToVerify, VerificationStatus.Unverified_UntrustedComms);
            yield break;
        }

        VerificationStatusChanged(purchaseToVerify, VerificationStatus.Verified);
    }

    /// <summary>
    /// Returns true only when all three keys exist and hold strings. For example, a transaction_id
    /// of 5 deserializes to a number, the as-string cast yields null, and the result is false.
    /// Malformed text either throws inside MiniJSON or is not a dictionary, and both cases give
    /// false.
    /// </summary>
    private bool IsVerified(string result, out string kvsSig, out string resultProductId, out string resultTransactionID)
    {
        // Out parameters must be assigned before any early return.
        kvsSig = null;
        resultProductId = null;
        resultTransactionID = null;

        try
        {
            var o = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
            if (o == null)
                return false;

            object tError;
            if (!o.TryGetValue("kvs-sig", out tError))
                return false;
            kvsSig = tError as string;

            object tProd;
            if (!o.TryGetValue("product_id", out tProd))
                return false;
            resultProductId = tProd as string;

            object tTran;
            if (!o.TryGetValue("transaction_id", out tTran))
                return false;
            resultTransactionID = tTran as string;
        }
        catch (Exception)
        {
            return false;
        }

        return kvsSig != null && resultProductId != null && resultTransactionID != null;
    }

    
}
