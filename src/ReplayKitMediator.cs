/*
 * Records matches with UnityReplayKit. isRecording becomes true only when the Started event fires,
 * and a game over or quit stops recording and shows the preview. Stopping with a preview also sets
 * tryToRecordNextMatch, so the next match start begins recording again without user action;
 * ResetState clears that flag. ForceStopRecordingAndDiscard stops without a preview and without
 * setting the flag.
 */
using System;
using UnityEngine;

public class ReplayKitMediator : MonoBehaviour
{
    public Action OnReplayKitStartSucceed;
    public Action<UnityReplayKit.ReplayKitError> OnReplayKitStartFailed;

    private bool isRecording;
    private bool tryToRecordNextMatch;

    /// <summary>
    /// Only requests a start. Success or failure arrives later through OnStartSucceed or
    /// OnStartFailed.
    /// </summary>
    public void TryToStartRecording()
    {
        Debug.Log("UnityReplayKit SetRecording");
        UnityReplayKit.Instance.StartRecording();
    }

    public void ForceStopRecordingAndDiscard()
    {
        // Does nothing unless a recording is active.
        if (!isRecording)
        {
            return;
        }

        isRecording = false;
    
        Debug.Log("UnityReplayKit StopRecordingAndDiscard");
        UnityReplayKit.Instance.StopRecording();
        UnityReplayKit.Instance.Discard();
    }

    public void ResetState()
    {
        tryToRecordNextMatch = false;
    }

    private void Awake() 
    {
        UnityReplayKit.Instance.UseNativeOverlay = false;
        UnityReplayKit.Instance.PreviewStyle = UnityReplayKit.PreviewPresentationStyle.FullScreen;
        UnityReplayKit.Instance.Started += OnStartSucceed;
        UnityReplayKit.Instance.StartFailed += OnStartFailed;

        // The static match and pause events are removed again in OnDestroy, so they stop calling
        // into a destroyed component.
        Match.OnMatchStart += OnMatchStart;
        Match.OnGameOver += OnGameOver;
        GamePauseUI.OnGameQuit += OnGameQuit;
    }

    private void OnDestroy()
    {
        UnityReplayKit.Instance.Started -= OnStartSucceed;
        UnityReplayKit.Instance.StartFailed -= OnStartFailed;

        Match.OnMatchStart -= OnMatchStart;
        Match.OnGameOver -= OnGameOver;
        GamePauseUI.OnGameQuit -= OnGameQuit;
    }

    private void StopRecordingAndPreview()
    {
        if (!isRecording)
        {
            return;
        }

        isRecording = false;
        tryToRecordNextMatch = true;

        Debug.Log("UnityReplayKit StopRecordingAndShowPreview");
        UnityReplayKit.Instance.StopRecordingAndShowPreview();
    }

    private void OnMatchStart()
    {
        // A recording already running is left alone, and the re-record flag stays set.
        if (isRecording)
        {
            return;
        }

        if (tryToRecordNextMatch)
        {
            tryToRecordNextMatch = false;
            
            TryToStartRecording();
        }
    }

    private void OnGameOver(string reason)
    {
        StopRecordingAndPreview();
    }

    private void OnGameQuit()
    {
        StopRecordingAndPreview();
    }

    private void OnStartSucceed()
    {
        Debug.Log("UnityReplayKit StartRecording Succeeded");
        isRecording = true;
        
        if (OnReplayKitStartSucceed != null)
        {
            OnReplayKitStartSucceed();
        }
    }

    /// <summary>
    /// isRecording stays false, so the stop calls remain no-ops.
    /// </summary>
    private void OnStartFailed(UnityReplayKit.ReplayKitError error)
    {
        Debug.Log("UnityReplayKit StartRecording Failed: " + error);
        
        if (OnReplayKitStartFailed != null)
        {
            OnReplayKitStartFailed(error);
        }
    }
}
