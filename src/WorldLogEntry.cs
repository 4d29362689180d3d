/*
 * Holds one log entry's content and, at Start, sets locked from its achievement and turns the
 * text's link markers into rich-text color tags or strips them. text_nonColored always gets a copy
 * with both marker pairs and italic tags removed, while text keeps its italic tags in both modes.
 */
using UnityEngine;

public class WorldLogEntry : MonoBehaviour
{
	public Achievement associated_achievement;

	private int index;

	public string title;
	public int custom_titleFontSizeOffset;

	public Sprite image;

	public float custom_textBeginningVerticalOffset;

	[TextAreaAttribute(3, 10)]
	public string text;

	public float custom_scrollingExtraBottomSpace;

	[HideInInspector]
	public string text_nonColored;


    [Space(10)]
    public bool useColor;
	public bool locked = true;


	/// <summary>
	/// Hex values inserted after "&lt;color=#" in place of the {* and [* markers respectively.
	/// </summary>
	private string link_colorHex_1 = "00e756";
	private string link_colorHex_2 = "008751";


	public void SetIndex(int requested_index)
	{
		index = requested_index;
	}

	public int GetIndex()
	{
		return index;
	}

	public void Start()
	{
		// Overwrites the inspector value, so locked reflects only the achievement's state when
		// Start runs.
		locked = !associated_achievement.IsUnlocked();

		if (useColor)
		{
            text_nonColored = text.Replace("{*", string.Empty);
            text_nonColored = text_nonColored.Replace("*}", string.Empty);
            text_nonColored = text_nonColored.Replace("<i>", string.Empty);
            text_nonColored = text_nonColored.Replace("</i>", string.Empty);
            text_nonColored = text_nonColored.Replace("[*", string.Empty);
            text_nonColored = text_nonColored.Replace("*]", string.Empty);





            // For example, "see {*Base*}" becomes "see <color=#" + link_colorHex_1 +
            // ">Base</color>", while text_nonColored becomes "see Base".
            text = text.Replace("{*", "<color=#" + link_colorHex_1 + ">");
            text = text.Replace("*}", "</color>");

            text = text.Replace("[*", "<color=#" + link_colorHex_2 + ">");
            text = text.Replace("*]", "</color>");
        }
        else
        {
            text_nonColored = text.Replace("{*", string.Empty);
            text_nonColored = text_nonColored.Replace("*}", string.Empty);
            text_nonColored = text_nonColored.Replace("[*", string.Empty);
            text_nonColored = text_nonColored.Replace("*]", string.Empty);

            //to remove italic formatting when selecting no colors
            text_nonColored = text_nonColored.Replace("<i>", string.Empty);
            text_nonColored = text_nonColored.Replace("</i>", string.Empty);





            // Without color, the markers are simply removed from text.
            text = text.Replace("{*", string.Empty);
            text = text.Replace("*}", string.Empty);
            text = text.Replace("[*", string.Empty);
            text = text.Replace("*]", string.Empty);
        }
	}
}
