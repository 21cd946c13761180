/*
 * Builds a short call-chain string for log messages from the current stack trace, followed by the
 * UI manager's latest and previous screen prefabs when that manager exists.
 */
using UnityEngine;
using System.Diagnostics;

public class HelperFuncs
{
	// added just for logging purpose
	public static string GetLocation (int depth=4)
	{
		var trace = new System.Diagnostics.StackTrace ();
		
		string methodName="";
		int methodCount=0;
		// Frame 0 is GetLocation itself, so the walk starts at 1; names are joined with " - " up
		// to depth of them, so depth 2 gives "Caller - CallersCaller".
		for(int i=1; i<trace.FrameCount; i++) {
			var t = trace.GetFrame (i);
			var method = t.GetMethod ();
			var mn = method.Name;
			// Frames named Invoke are skipped and do not count toward depth.
			if (mn == "Invoke") {
				continue;
			}
			if (methodCount > 0) {
				methodName += " - ";
			}
            
			methodName += mn;
			methodCount += 1;
			if (methodCount >= depth) {
                
				break;
			}
		}
		if (UIManager.HasInstance) {
			methodName += " ("+UIManager.Instance.latestInstantiatedScreenPrefab + " - "+UIManager.Instance.previouslyInstantiatedScreenPrefab+")";
		}
		return methodName;
	}
}
