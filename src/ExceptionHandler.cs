/*
 * Shows logged exceptions in an on-screen panel. Awake subscribes to Unity's log event and
 * OnDestroy unsubscribes. HandleException keeps only exception-type messages, counts them, and
 * appends a timestamped entry with the condition and stack trace to the exceptions text. OnGUI
 * draws that text in a full-screen scrollable box until CLOSE is pressed.
 */
using System;
using System.IO;
using UnityEngine;

public class ExceptionHandler : MonoBehaviour {

	public const string EXCEPTIONS_FILENAME = "exceptions.txt";

	private StreamWriter streamWriter;
	
	public string exceptions = string.Empty;
	
	private Vector2 textAreaScrollPos = new Vector2(0.0f, 0.0f);
	
	/// <summary>
	/// Static, so it is shared by all instances; no shown code resets it.
	/// </summary>
	public static int numExceptions { get; private set; }
	
    public static bool error {
    	get {
    		return numExceptions > 0;
    	}
    }
    
	void Awake () {
		Application.logMessageReceived += HandleException;
	}
	
	void OnDestroy () {
		Application.logMessageReceived -= HandleException;
	}
	
	void HandleException(string condition, string stackTrace, LogType type) {
		if (type == LogType.Exception) {

 			numExceptions += 1;
			// Reopens the panel after CLOSE, so each new exception shows again.
			showExceptions = true;
			string exception = String.Format("{0} {1}: {2}\n{3}",
												new System.Object[] {System.DateTime.Now.ToString(), type, 
												condition, stackTrace}
											);
			exceptions += exception + "\n";
		}
	}
	
	private static bool showExceptions = true;
	
    void OnGUI () {
    	if (numExceptions == 0 || !showExceptions) {
    		return;
    	}
    	
    	GUI.depth = -1000;
    	
    	// All sizes scale from 3% of screen height: for example, 1080 px gives a 32 px margin and
    	// font size.
    	int margin = (int)(Screen.height * 0.03f);
    	
    	GUIStyle labelStyle = GUI.skin.label;
    	int fontSize;
    	GUI.skin.textArea.fontSize = fontSize = margin;
    	GUI.skin.box.fontSize 	   = fontSize;
    	labelStyle.fontSize 			   = fontSize;
    	GUI.skin.button.fontSize   = margin;
    	
    	Rect box = new Rect(0, 0, Screen.width, Screen.height);
    	GUI.Box (box, "EXCEPTIONS: " + numExceptions);
    	
    	int textAreaTop = margin * 2;
    	Rect textAreaView = new Rect(margin, textAreaTop, 
    										Screen.width - margin * 2,	
    										Screen.height - textAreaTop - margin * 3);
    	// The content height is fixed at seven view heights, whatever the text length, with a
    	// forced vertical scrollbar.
    	textAreaScrollPos = GUI.BeginScrollView(textAreaView, 
    											textAreaScrollPos, 
    											new Rect(0.0f, 0.0f, 0.0f, textAreaView.height * 7),
    											false, 
    											true);
    	GUI.TextArea(new Rect(0.0f, 0.0f, textAreaView.width, textAreaView.height * 7), exceptions);
    	GUI.EndScrollView();
    	
    	// Ten margins wide and centred, in the strip below the scroll view.
    	Rect closeButton = new Rect(Screen.width / 2 - margin * 5, Screen.height - margin * 3, 
    												margin * 10, margin * 2);
    	if (GUI.Button(closeButton, "CLOSE")) {
    		showExceptions = false;
    	}
    	
    
    }
    
}
