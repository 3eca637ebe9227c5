using UnityEngine.UI;

/// <summary>
/// 子の複数のイメージをまとめて状態表示するボタン. 呼び出し側からは通常の Button として扱う.
/// </summary>
public class MultiImageButton : Button
{
}
