/*
 * Forwards Unity error and exception log messages, including the Debug.LogError calls made
 * elsewhere such as in quest validation, to Raygun. The constructor subscribes HandleException to
 * Application.logMessageReceived only where PlatformSpecifics.UsesRaygun() holds, and Dispose or
 * the finalizer unsubscribes it. Each report is tagged with build, screen, match, platform and
 * device context. Its message is scrubbed of receipts, IP-like text and point values, and
 * ErrorSent listeners receive the final values.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mindscape.Raygun4Unity;
using Mindscape.Raygun4Unity.Messages;
using UnityEngine;

public class RaygunMediator : IDisposable
{
	private bool isDisposed;
	private int exceptionCount = 0;
	private string firstExceptionName = null;
	private string nextErrorInfo = null;
		
	/// <summary>
	/// After this many reports, later errors are dropped. The last report allowed is tagged
	/// 'circuit-breaker'.
	/// </summary>
	private readonly int maxExceptionCount = 8;

	public event Action<string, string, IList<string>, Dictionary<string, string>> ErrorSent;

    public RaygunMediator()
    {
        if (PlatformSpecifics.UsesRaygun())
        {
            Application.logMessageReceived += HandleException;
        }
    }

	public void LogError(string msg, string extraInfo)
	{
		// Stored before logging, so the error that reaches HandleException, when subscribed, sends
		// it under 'extra' and clears it.
		nextErrorInfo = extraInfo;
		Debug.LogError( msg );
		Debug.LogWarning( extraInfo );
	}



    ~RaygunMediator()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (!isDisposed)
        {
            Application.logMessageReceived -= HandleException;
            isDisposed = true;
        }
    }

    private void HandleException(string message, string stackTrace, LogType type)
    {
        if (type != LogType.Exception && type != LogType.Error)
        {
            return;
        }

		if (exceptionCount == this.maxExceptionCount) {
			Debug.Log ("ignoring error");
			return;
		}

		// Ignored messages return before the counter is incremented, so they do not count toward
		// the cap.
		string[] ignoredErrors = new string[] {"Error talking to verify server: 403: forbidden", "Error from verify server with: E3"};
		if (Array.IndexOf(ignoredErrors, message.Trim()) != -1) {
			return;
		}

		this.exceptionCount++;

		RaygunClient client = new RaygunClient("YOUR_RAYGUN_API_KEY");
		List<string> tags = new List<string>();
		Dictionary<string, string> extraData = new Dictionary<string, string>();
		// Any exception while collecting context is stored under 'exception-on-log'. The finally
		// block still scrubs the message and sends it.
		try
		{
			client.ApplicationVersion = InstanceInfo.PlatformIndependentVersion;

			InstanceInfo info = GameManager.HasInstance ? GameManager.Instance.info : null;

			if (info != null)
			{
				client.UserInfo = new RaygunIdentifierMessage(info.UserID)
				{
					Identifier = info.UserID,
					UUID = info.OriginalUserID
				};

				if (info.IsCloudBuild)
				{
					tags.Add( info.BuildNumber );
				}
				if (info.IsFirstInstall)
				{
					tags.Add( "first-install" );
				}
			}

			tags.Add( UIManager.HasInstance ? UIManager.Instance.latestInstantiatedScreenPrefab : "unknown screen" );
			tags.Add( Match.HasInstance ? "in-match" : "in-menu" );
			tags.Add( Application.platform.ToString () );
			if (info == null)
			{
				tags.Add("no-info");
			}

			tags.Add("release");
			if( GameManager.HasInstance && GameManager.Instance.phantasmMediator.CalculateIsDevDevice() )
			{
				tags.Add( "dev-device" );
			}

			if (!string.IsNullOrEmpty(firstExceptionName))
			{
				extraData["first-exception-name"] = firstExceptionName;
			}

			if (exceptionCount == 1 ) {
				tags.Add("is-first-exception");
			}

			extraData["exception-index"] = exceptionCount.ToString();

			bool isCircuitBreakerException = exceptionCount == this.maxExceptionCount;
			if (isCircuitBreakerException) {
				tags.Add("circuit-breaker");
				Debug.Log( "tagging last error before circuit breaker" );
			}
		} catch (Exception e) {
			extraData["exception-on-log"] = e.ToString();
		} finally {

			// Appends the stack trace's hash between dollar signs, so null-reference messages with
			// different traces become different messages.
			if (message.Contains ("NullReferenceException") && stackTrace != null) {
				message = message + " $" + stackTrace.GetHashCode() + "$";
			}

			if (!string.IsNullOrEmpty(this.nextErrorInfo)) {
				extraData["extra"] = nextErrorInfo;
				this.nextErrorInfo = null;
			}

			if (message.Contains( "kvs.studio-one.example" ) || message.Contains( "kvs.studio-two.example" )) {
				// The capture is greedy: everything after 'receipt_' to the end of the message
				// moves into extraData. For example, '... receipt_abc failed' stores 'abc failed'
				// and leaves '... receipt_XXX'.
				Regex pattern = new Regex("receipt_(.*)");
				System.Text.RegularExpressions.Match match = pattern.Match(message);
				if (match.Success) {
					extraData["receipt"] = match.Groups[1].Value;
				}
				message = pattern.Replace(message, "receipt_XXX");

				pattern = new Regex("Error reaching verify server with [^:]*:");
				message = pattern.Replace(message, "Error reaching verify server with XXX:");
			}

			// Matches a slash followed by four dot-separated groups of one to three digits; the
			// slash is replaced too.
			Regex ipPattern = new Regex(@"/\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}");
			message = ipPattern.Replace(message, "[ip address]");

			if (message.Contains( "SpawnPool BoardElements" )) {
				Regex pointsPattern = new Regex("Floater \"[0-9]+pts\"");
				// For example, Floater "120pts" becomes Floater "X".
				message = pointsPattern.Replace(message, "Floater \"X\"");
			}

			string sslBadCertPhrase = "You are trying to load data from a www stream which had the following error when downloading";

			Debug.Log( "preparing to send error" );
			// The text after the phrase moves to 'verbose', and the message is cut down to the
			// phrase alone.
			if (message.StartsWith( sslBadCertPhrase )) {
				Debug.Log( "found bad ssl msg" );
				extraData["verbose"] = message.Substring(sslBadCertPhrase.Length).Trim();
				message = sslBadCertPhrase;
			}

			client.Send(message, stackTrace, tags, extraData);

			if (ErrorSent != null)
			{
				ErrorSent( message, stackTrace, tags, extraData );
			}

			// Set only after the first send, so 'first-exception-name' appears in reports from the
			// second onward.
			if (exceptionCount == 1 ) {
				firstExceptionName = message;
			}
		}
    }
}
