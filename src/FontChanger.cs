/*
 * On start, swaps the fonts of Texts under this object through FontManager.
 */
using UnityEngine;

public class FontChanger : UIBase
{
	void Start()
	{
		FontManager.ApplyFromText(gameObject);
	}
}
