/*
 * Assigns card, frame or medal textures to named RawImage children and activates the object so the
 * icon appears once a texture is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetPickUpIcon : UIBase
{
	public void ApplyTexture(Texture card, Texture frame)
	{
		GetComponentFromName<RawImage>("@Texture", true).texture = card;
		GetComponentFromName<RawImage>("@Frame", true).texture = frame;
		gameObject.SetActive(true);
	}

	public void ApplyMedal(Texture medal)
	{
		GetComponentFromName<RawImage>("@PicUpIcon_Medal", true).texture = medal;
		gameObject.SetActive(true);
	}
}
