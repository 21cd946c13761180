/*
 * Draws full-screen transitions on one overlay image, either an alpha fade or a cutout driven
 * through a material's _Cutoff value. Each public entry point starts the same coroutine. The
 * coroutine records the caller's location, refuses to start while another transition is running,
 * animates over the given seconds, and fires the optional callback once it is done. FadeIn makes
 * the overlay opaque and FadeOut clears and hides it, so callers cover the screen, swap content
 * inside the callback, then fade out.
 */
using System.Collections;
using UnityEngine;

public class ScreenTransitions : SingletonBehaviour<ScreenTransitions>
{
	public enum ScreenTransitionType
	{
		fade,
		cutout
	}

	private const float DefaultFadeInSeconds  = 0.15f;
	private const float DefaultFadeOutSeconds = 0.6f;

	public UnityEngine.UI.Image fullScreenFade;

	public Material fadeMaterial;
	public Material cutoutMaterial;

	public bool isFading
	{
		get;
		private set;
	}

	private string currentLocation = string.Empty;

	public void FadeIn(ScreenTransitionType type, System.Action callback = null, float seconds = DefaultFadeInSeconds)
	{
		StartCoroutine(FadeCoroutine(type, true, HelperFuncs.GetLocation(), callback, seconds));
	}

	public void FadeOut(ScreenTransitionType type, System.Action callback = null, float seconds = DefaultFadeOutSeconds)
	{
		StartCoroutine(FadeCoroutine(type, false, HelperFuncs.GetLocation(), callback, seconds));
	}

	public Coroutine FadeInCoroutine(ScreenTransitionType type, float seconds = DefaultFadeInSeconds)
	{
		return StartCoroutine(FadeCoroutine(type, true, HelperFuncs.GetLocation(), null, seconds));
	}

	public Coroutine FadeOutCoroutine(ScreenTransitionType type, float seconds = DefaultFadeOutSeconds)
	{
		return StartCoroutine(FadeCoroutine(type, false, HelperFuncs.GetLocation(), null, seconds));
	}

	private void FadeCallback(float alpha)
	{
		fullScreenFade.color = new Color(fullScreenFade.color.r, fullScreenFade.color.g, fullScreenFade.color.b, alpha);
	}

	private void DisolveCallback(float alpha)
	{
		// The cutoff is the inverse of the progress, so alpha 1 gives a cutoff of 0.
		fullScreenFade.material.SetFloat("_Cutoff", 1 - alpha);
	}

	private IEnumerator FadeCoroutine(ScreenTransitionType type, bool fadeIn, string location, System.Action callback, float seconds)
	{
		System.Action<float> effectUpdateCallback = null;
		// The check runs when StartCoroutine is called, before the first yield, so a second
		// request is dropped at once. The location of the running transition is logged alongside
		// it.
		if (isFading)
		{
			Debug.LogError("Fading already in progress. Location: '" + location + "', previous: '" + currentLocation + "'");
			yield break;
		}

		switch (type)
		{
			case ScreenTransitionType.fade:
				effectUpdateCallback = FadeCallback;
				fullScreenFade.material = fadeMaterial;
				break;
			case ScreenTransitionType.cutout:
				effectUpdateCallback = DisolveCallback;
				fullScreenFade.material = cutoutMaterial;
				break;
		}

		currentLocation = location;
		isFading = true;
		fullScreenFade.gameObject.SetActive(true);

		var startTime = Time.time;
		var endTime = startTime + seconds;
		while (Time.time < endTime)
		{
			// This is the fraction of time remaining. With 0.15 seconds and 0.075 seconds elapsed
			// it is 0.5, and fading in turns 1 remaining into alpha 0 at the start.
			var alpha = (endTime - Time.time) / (endTime - startTime);
			if (fadeIn)
			{
				alpha = 1 - alpha;
			}
			effectUpdateCallback(alpha);
			yield return null;
		}
		// The last frame can stop short of the end, so the exact final value is set here.
		effectUpdateCallback(fadeIn ? 1 : 0);

		if (!fadeIn)
		{
			fullScreenFade.gameObject.SetActive(false);
		}

		yield return null;
		// The flag is cleared one frame later but before the callback runs, so the callback can
		// start the next transition.
		isFading = false;

		if (callback != null)
		{
			callback();
		}
	}
}
