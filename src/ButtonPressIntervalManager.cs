/*
 * Singleton that keeps a set of temporarily disabled buttons and lets callers ask whether a
 * button, or any button at all, is blocked. AddDisableButton puts a button in the set and starts a
 * coroutine that removes it after the given number of seconds. The static methods rely on
 * SharedInstance, which is set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ButtonPressIntervalManager : MonoBehaviour
{
    public static ButtonPressIntervalManager SharedInstance;

	private HashSet<ButtonEx> s_disableFlag;

    //=========================================================================
    // unity event functions.

	private void Awake()
	{
		if (SharedInstance != null)
		{
			Destroy(gameObject);
			return;
		}

		SharedInstance = this;
		DontDestroyOnLoad(gameObject);

		if (s_disableFlag == null)
		{
			s_disableFlag = new HashSet<ButtonEx>();
		}
	}

    //=========================================================================
    // API other functions.

    /// <summary>
    /// ボタンを無効化しておく.
    /// </summary>
    public static void AddDisableButton(ButtonEx buttonEx, float disableInterval)
    {
        // The coroutine adds the button again, which the HashSet ignores. With overlapping calls
        // for one button, the first coroutine to finish removes it even if a later interval is
        // still running.
        SharedInstance.s_disableFlag.Add(buttonEx);
        SharedInstance.StartCoroutine(SharedInstance.WaitButtonDisable_IE(buttonEx, disableInterval));
    }

    public static void RemoveDisableButton(ButtonEx buttonEx)
    {
        if (SharedInstance.s_disableFlag == null)
        {
            return;
        }

        SharedInstance.s_disableFlag.Remove(buttonEx);
    }

    /// <summary>
    /// 無効化数のチェック処理
    /// </summary>
    /// <returns></returns>
    public static bool IsDisable(ButtonEx buttonEx, bool otherButtons)
    {
        // 自身のボタンが無効化されているか.
        if (SharedInstance.s_disableFlag.Contains(buttonEx))
        {
            return true;
        }

        // otherButtons が trueの場合は
        // 何かしらのボタンが無効化されている時は無効となる.
        if (otherButtons && SharedInstance.s_disableFlag.Any())
        {
            return true;
        }

        // For example, with only button A disabled, IsDisable(B, false) is false but IsDisable(B,
        // true) is true.
        return false;
    }

    /// <summary>
    /// 一定時間、無効対象のボタンを無効にしておく.
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitButtonDisable_IE(ButtonEx buttonEx, float disableInterval)
    {
        s_disableFlag.Add(buttonEx);
        yield return new WaitForSeconds(disableInterval);
        s_disableFlag.Remove(buttonEx);
    }
}
