/*
 * Keeps a TextMesh in the current language. On Start, on every language change and on each
 * re-enable after Start, it looks up its key, writes the text and applies an optional font size.
 */
using UnityEngine;

/// <summary>
/// Attaching a Localize3DText component to a game object turns it into a simple end point for the localization hierarchy.
/// Unlike the Localize script, this one is geared more towards dynamic text fields -- e.g. used as labels.
/// A simple static Label can still have its potential to be localized script in case the user places it into a localized panel
/// at run time.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(TextMesh))]
public class Localize3DText : MonoBehaviour
{
	public string key;

	bool mStarted = false;

	/// <summary>
	/// An empty lookup result is ignored, leaving the current text in place.
	/// </summary>
	public string value { set { if (!string.IsNullOrEmpty(value)) { TextMesh textMesh = GetComponent<TextMesh>(); if (textMesh != null) textMesh.text = value; } } }

	void OnEnable () { if (mStarted) OnLocalize(); }

	void Start ()
	{
		mStarted = true;
		OnLocalize();
		Localization.OnLanguageChanged += OnLocalize;
	}

	void OnDestroy ()
	{
		Localization.OnLanguageChanged -= OnLocalize;
	}

	void OnLocalize ()
	{
		// A key taken from the text is stored in the field, so later calls reuse it even after the
		// text has been translated.
		TextMesh textMesh = GetComponent<TextMesh>();

		// If no localization key has been specified, use the label's text as the key
		if (string.IsNullOrEmpty(key) && textMesh != null) key = textMesh.text;

		// If we still don't have a key, leave the value as blank
		if (!string.IsNullOrEmpty(key))
		{
			this.value = Localization.Get(key, true);
			// For the key "Title" the size comes from "Title_SIZE"; a value like "48" sets
			// fontSize to 48, while empty or non-numeric text leaves it unchanged.
			string sizeKey = key + "_SIZE";
			string size = Localization.Get(sizeKey, true);
			int sizeVal = 0;
			if (int.TryParse(size, out sizeVal))
			{
				textMesh.fontSize = sizeVal;
			}
		}
	}
}
