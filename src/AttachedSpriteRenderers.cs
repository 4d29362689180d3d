/*
 * Copies this SpriteRenderer's colour channels, and optionally its sorting layer and order, onto
 * the listed renderers and optionally every renderer below it. Awake stores the starting values.
 * Each Update compares the current values with the last frame's and pushes only those that
 * changed. When startOnly is set, Start also pushes the colour once. Children are gathered in
 * Start, and again in Update whenever the direct child count changes if checkChildrenInRuntime.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttachedSpriteRenderers : MonoBehaviour {

	public bool startOnly = false;

	[Header ("Children SpriteRenderers")]
	public bool includeChildren;
	public bool checkChildrenInRuntime;
	SpriteRenderer[] children_SP;
	/// <summary>
	/// Only the direct child count is compared, so renderers added deeper, or swapped without
	/// changing the count, aren't picked up.
	/// </summary>
	int lastChildrenCount;

	SpriteRenderer self_SP;
	Color currentColor, lastColor;

	[Header ("Sorting")]
	public bool sortingLayer;
	int currentSortingLayer, lastSortingLayer;
	public bool sortingOrder;
	int currentSortingOrder, lastSortingOrder;

	[Header ("Dependencies")]
	public List<SpriteRenderer> attached_SP = new List<SpriteRenderer>();

	[Header ("Color Channels")]
	public bool r = true;
	public bool g = true, b = true, a = true;

	void Awake() {
		self_SP = GetComponent<SpriteRenderer>();
		// These snapshots make the first Update push only changes made after Awake.
		lastColor = self_SP.color;
		lastSortingLayer = self_SP.sortingLayerID;
		lastSortingOrder = self_SP.sortingOrder;
	}

	void Start() {
		//if checkChildrenInRuntime, children_SP is fetched again in update method, when childCout is different
		if (includeChildren) {
			// GetComponentsInChildren also returns this object's own renderer, which simply gets
			// its own values back.
			children_SP = transform.GetComponentsInChildren<SpriteRenderer> ();
			lastChildrenCount = transform.childCount;
		}
		if (startOnly) {
			currentColor = self_SP.color;
			for (int i = 0; i < attached_SP.Count; i++) {
				Color attachedColor = attached_SP [i].color;
				// Each enabled channel comes from this renderer and each disabled one keeps its
				// own: with only r and a on, self (1,0,0,0.5) and attached (0.2,0.3,0.4,1) give
				// (1,0.3,0.4,0.5).
				if (r) attachedColor = new Color (currentColor.r, attachedColor.g, attachedColor.b, attachedColor.a);
				if (g) attachedColor = new Color (attachedColor.r, currentColor.g, attachedColor.b, attachedColor.a);
				if (b) attachedColor = new Color (attachedColor.r, attachedColor.g, currentColor.b, attachedColor.a);
				if (a) attachedColor = new Color (attachedColor.r, attachedColor.g, attachedColor.b, currentColor.a);
				attached_SP [i].color = attachedColor;
			}

			if (includeChildren) {
				for (int i = 0; i < children_SP.Length; i++) {
					Color attachedColor = children_SP [i].color;
					if (r) attachedColor = new Color (currentColor.r, attachedColor.g, attachedColor.b, attachedColor.a);
					if (g) attachedColor = new Color (attachedColor.r, currentColor.g, attachedColor.b, attachedColor.a);
					if (b) attachedColor = new Color (attachedColor.r, attachedColor.g, currentColor.b, attachedColor.a);
					if (a) attachedColor = new Color (attachedColor.r, attachedColor.g, attachedColor.b, currentColor.a);
					children_SP [i].color = attachedColor;
				}
			}
		}
	}


	void Update () {
		//if false, children_SP is fetched in start method only
		if (includeChildren && checkChildrenInRuntime) {
			if (lastChildrenCount != transform.childCount) {
				children_SP = transform.GetComponentsInChildren<SpriteRenderer> ();
				lastChildrenCount = transform.childCount;
			}
		}

		currentColor = self_SP.color;
		currentSortingLayer = self_SP.sortingLayerID;
		currentSortingOrder = self_SP.sortingOrder;

		//Color
		if (currentColor != lastColor) {
			for (int i = 0; i < attached_SP.Count; i++) {
				Color attachedColor = attached_SP[i].color;
				if (r) attachedColor = new Color (currentColor.r, attachedColor.g, attachedColor.b, attachedColor.a);
				if (g) attachedColor = new Color (attachedColor.r, currentColor.g, attachedColor.b, attachedColor.a);
				if (b) attachedColor = new Color (attachedColor.r, attachedColor.g, currentColor.b, attachedColor.a);
				if (a) attachedColor = new Color (attachedColor.r, attachedColor.g, attachedColor.b, currentColor.a);
				attached_SP[i].color = attachedColor;
			}

			if (includeChildren) {
				for (int i = 0; i < children_SP.Length; i++) {
					Color attachedColor = children_SP[i].color;
					if (r) attachedColor = new Color (currentColor.r, attachedColor.g, attachedColor.b, attachedColor.a);
					if (g) attachedColor = new Color (attachedColor.r, currentColor.g, attachedColor.b, attachedColor.a);
					if (b) attachedColor = new Color (attachedColor.r, attachedColor.g, currentColor.b, attachedColor.a);
					if (a) attachedColor = new Color (attachedColor.r, attachedColor.g, attachedColor.b, currentColor.a);
					children_SP [i].color = attachedColor;
				}
			}
		}

		//SortingLayer
		if (sortingLayer && currentSortingLayer != lastSortingLayer) {
			for (int i = 0; i < attached_SP.Count; i++) {
				attached_SP[i].sortingLayerID = self_SP.sortingLayerID;
			}

			if (includeChildren) {
				for (int i = 0; i < children_SP.Length; i++) {
					children_SP[i].sortingLayerID = self_SP.sortingLayerID;
				}
			}
		}

		//SortingOrder 
		if (sortingOrder && currentSortingOrder != lastSortingOrder) {
			for (int i = 0; i < attached_SP.Count; i++) {
				attached_SP[i].sortingOrder = self_SP.sortingOrder;
			}

			if (includeChildren) {
				for (int i = 0; i < children_SP.Length; i++) {
					children_SP[i].sortingOrder = self_SP.sortingOrder;
				}
			}
		}	
		//update last infos
		lastColor = currentColor;
		lastSortingLayer = currentSortingLayer;
		lastSortingOrder = currentSortingOrder;
	}
}
