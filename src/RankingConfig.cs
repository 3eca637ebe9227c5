/*
 * Holds inspector-set ranking window colours and title textures indexed by ranking class, plus one
 * colour for the player's own entry; an index outside either array gives an all-zero Color or a
 * null texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingConfig : MonoBehaviour
{
	// ランキングういんどうすたいる
	[SerializeField]
	private Color[] classColorSet;
	// ランキングまたいとる
	[SerializeField]
	private Texture[] classImageSet;
	// じぶんのうぃんどうすたいる
	[SerializeField]
	private Color myColorSet;
	public Color GetClassColor(int _rankingClass)
	{
		if (_rankingClass >= 0 && _rankingClass < classColorSet.Length)
		{
			return classColorSet[_rankingClass];
		}
		return new Color();
	}
	// クラスの画像を取得
	public Texture GetClassTexture(int _rankingClass)
	{
		if (_rankingClass >= 0 && _rankingClass < classImageSet.Length)
		{
			return classImageSet[_rankingClass];
		}
		return null;
	}

	// じぶんんの色を取得
	public Color GetMyRankingColor()
	{
		return myColorSet;
	}
}
