/*
 * Positions one radar marker from a radar-space point and picks @Up, @Center or @Down by the
 * point's height. The point's x and z become the marker's 2D local position.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageRadarListItem : UIBase
{
	public void UpdatePosition(Vector3 position)
	{
		// Example: y of 25 shows @Up with a height of 50, y of -12 shows @Down with a height of
		// 24, and any y from -10 to 10 shows @Center.
		if( position.y > 10.0f)
		{
			UpdateUp(position);
		}
		else
		if( position.y < -10.0f)
		{
			UpdateDw(position);
		}
		else
		{
			UpdateCenter(position);
		}
	}

	public void UpdateUp(Vector3 position)
	{
		GetComponentFromName<RectTransform>("@Up").gameObject.SetActive(true);
		GetComponentFromName<RectTransform>("@Center").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@Down").gameObject.SetActive(false);

		GetComponentFromName<RectTransform>("@Up").localPosition = new Vector3(position.x, position.z, 0);
		GetComponentFromName<RectTransform>("@Up").sizeDelta = new Vector2(16.0f, position.y * 2.0f);
	}

	public void UpdateDw(Vector3 position)
	{
		GetComponentFromName<RectTransform>("@Up").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@Center").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@Down").gameObject.SetActive(true);

		GetComponentFromName<RectTransform>("@Down").localPosition = new Vector3(position.x, position.z, 0);
		// The height is negated so points below give a positive bar height.
		GetComponentFromName<RectTransform>("@Down").sizeDelta = new Vector2(16f, -position.y * 2f);
	}

	public void UpdateCenter(Vector3 position)
	{
		GetComponentFromName<RectTransform>("@Up").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@Center").gameObject.SetActive(true);
		GetComponentFromName<RectTransform>("@Down").gameObject.SetActive(false);

		GetComponentFromName<RectTransform>("@Center").localPosition = new Vector3(position.x, position.z, 0);
	}
}
