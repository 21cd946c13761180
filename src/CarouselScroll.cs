/*
 * Snaps a horizontal ScrollRect to discrete items and reports highlight and selection changes.
 * Update derives the highlighted item from the scroll position and, outside a drag, eases toward
 * desiredPos. Ending a drag selects the last highlighted item, which recenters the carousel and
 * fires OnSelectionChanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(ScrollRect))]

public class CarouselScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
	public Action<int,int> OnHighlightChanged;
	public Action<int,int> OnSelectionChanged;

	private ScrollRect scrollRect;

	public float snapSpeed = 0.3f;
	private int numItems;
	private float desiredPos;
	private bool isDragging;
	/// <summary>
	/// -1 means none yet, so the first real index always differs and is reported with -1 as the
	/// previous one.
	/// </summary>
	private int latestHighlightedItem = -1;
	private int selectedItemBeforeBeginDrag = -1;
	/// <summary>
	/// Set by Reset so the next Update that finds items returns before computing a highlight or
	/// moving the scroll.
	/// </summary>
	private bool justReseted;

	public void SelectItem(int item, bool instantMove = false) {
		CenterCarouselOnItem(item, instantMove);

		if (item != selectedItemBeforeBeginDrag) {
			if (OnSelectionChanged != null) OnSelectionChanged(item, selectedItemBeforeBeginDrag);
			selectedItemBeforeBeginDrag = item;
		}
	}
	public void CenterCarouselOnItem(int item, bool instantMove = false) {
		// Maps an item to a normalized scroll position, e.g. item 2 of 5 gives 0.5; a single item
		// stays at 0.
		desiredPos = numItems > 1 ? (float)item / (numItems-1) : 0;

		if (instantMove) scrollRect.horizontalNormalizedPosition = desiredPos;
	}

	public void Reset() {
		latestHighlightedItem = -1;
		selectedItemBeforeBeginDrag = -1;
		desiredPos = 0;
		isDragging = false;
		justReseted = true;
	}

	void Awake() {
		scrollRect = GetComponent<ScrollRect>();
		desiredPos = scrollRect.horizontalNormalizedPosition;
	}
	void Update() {
		numItems = scrollRect.content.childCount - 2; // -2 because we add dummy elements to the carousel to be able to scroll

		if (numItems <= 0) return;

		if (justReseted) {
			justReseted = false;
			return;
		}

		// Truncating position times count splits 0..1 into equal bands, e.g. 0.55 with 5 items
		// gives 2; a position of 1 gives 5, clamped to 4.
		int highlightedItem = (int)(scrollRect.horizontalNormalizedPosition * numItems);
		highlightedItem = Mathf.Clamp(highlightedItem,0,numItems-1);

		if (latestHighlightedItem != highlightedItem) {
			if (OnHighlightChanged != null) OnHighlightChanged(highlightedItem, latestHighlightedItem);
			latestHighlightedItem = highlightedItem;	
		}

		if (isDragging) return;
		// The factor snapSpeed*deltaTime moves a small fraction of the remaining gap each frame,
		// e.g. 0.3*0.016 ≈ 0.005, so the approach slows near the target.
		scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, desiredPos, snapSpeed*Time.deltaTime);
	}

	#region IBeginDragHandler implementation
	public void OnBeginDrag (PointerEventData aEventData) {
		isDragging = true;
	}
	#endregion
	#region IEndDragHandler implementation
	public void OnEndDrag (PointerEventData aEventData) {
		isDragging = false;
		SelectItem(latestHighlightedItem);
	}
	#endregion
	#region IDragHandler implementation
	public void OnDrag (PointerEventData aEventData) {

	}
	#endregion
}
