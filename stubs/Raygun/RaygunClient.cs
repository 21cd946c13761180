// Stands in for Mindscape.Raygun4Unity (crash reports): each report is written to the log instead of sent.
using System.Collections;
using System.Collections.Generic;
using Mindscape.Raygun4Unity.Messages;
using UnityEngine;

namespace Mindscape.Raygun4Unity {
	public class RaygunClient {
		public RaygunClient(string apiKey) {}
		public string ApplicationVersion { get; set; }
		public RaygunIdentifierMessage UserInfo { get; set; }

		public void Send(string message, string stackTrace, IList<string> tags, IDictionary userCustomData) =>
			Debug.Log("Raygun report: " + message + " [" + string.Join(", ", tags) + "]");
	}
}

namespace Mindscape.Raygun4Unity.Messages {
	public class RaygunIdentifierMessage {
		public RaygunIdentifierMessage(string user) {}
		public string Identifier { get; set; }
		public string UUID { get; set; }
	}
}
