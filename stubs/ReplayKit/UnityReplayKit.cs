// Stands in for UnityReplayKit (iOS screen recording): not available on this device, so every start fails.
using System;
using UnityEngine;

namespace UnityReplayKit {
	public enum PreviewPresentationStyle { FullScreen }
	public enum ReplayKitError { NotAvailable }

	public static class Instance {
		public static bool UseNativeOverlay { get; set; }
		public static PreviewPresentationStyle PreviewStyle { get; set; }
		public static Action Started;
		public static Action<ReplayKitError> StartFailed;

		public static void StartRecording() {
			Debug.Log("ReplayKit: StartRecording (not available on this device)");
			StartFailed?.Invoke(ReplayKitError.NotAvailable);
		}
		public static void StopRecording() => Debug.Log("ReplayKit: StopRecording");
		public static void Discard() => Debug.Log("ReplayKit: Discard");
		public static void StopRecordingAndShowPreview() => Debug.Log("ReplayKit: StopRecordingAndShowPreview");
	}
}
