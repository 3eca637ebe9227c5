/*
 * Stores the model path and character data that a character object is given, and exposes them
 * through read-only properties. The two Init overloads set these values independently. TapSerif
 * and TapVOPath look up the same master line entry (character CN with key 1000) and return its
 * text or voice path. Both return an empty string when no entry exists.
 */
using UnityEngine;

public class HomeCharacter : MonoBehaviour
{
	//モデルのロード開始した時のデータ.
	private string m_path;
	//キャラクターコントローラー
	private CharacterController m_characterController;
	//キャラクターデータ
	private HERO.CharacterData m_characterData;

	/// <summary>
	/// キャラクター名のゲッター.
	/// </summary>
	public string CharacterName
	{
		// Returns an empty name rather than failing when Init(CharacterData) has not been called
		// yet.
		get { return (m_characterData == null ? string.Empty : m_characterData.Name); }
	}

	/// <summary>
	/// パスのゲッター
	/// </summary>
	public string ModelPath
	{
		get { return m_path; }
	}

	/// <summary>
	/// データへのゲッター.
	/// </summary>
	public HERO.CharacterData CharacterData
	{
		get { return m_characterData; }
	}

	//キャラクターコントローラーのゲッター
	public CharacterController CharacterController
	{
		get { return m_characterController; }
	}

	/// <summary>
	/// データのセッター
	/// </summary>
	public void Init(HERO.CharacterData characterData)
	{
		m_characterData = characterData;
	}

	/// <summary>
	/// パスのセッター
	/// </summary>
	/// <param name="path">読み込むモデルのパス</param>
	public void Init(string path)
	{
		m_path = path;
	}

	/// <summary>
	/// タップのセリフ.
	/// </summary>
	public string TapSerif()
	{
		// Requires Init(CharacterData) to have run first, because m_characterData is dereferenced
		// here without a null check.
		var line = HERO.Net.Master.MasterDataManager.Master.m_line.GetDataFromCN((int)m_characterData.CharacterCN, 1000);
		if (line == null)
			return string.Empty;

		return line.line_text;
	}
	/// <summary>
	/// タップのVOパス.
	/// </summary>
	public string TapVOPath()
	{
		var line = HERO.Net.Master.MasterDataManager.Master.m_line.GetDataFromCN((int)m_characterData.CharacterCN, 1000);
		if (line == null)
			return string.Empty;

		return line.voice_path;
	}
}
