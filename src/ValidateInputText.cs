/*
 * Filters typed characters in an InputField. Each added char is kept only if one of the
 * CharChecker range tests matches; otherwise (char)0 is returned, which the InputField treats as
 * rejecting the character. CharChecker holds static tests that compare the char's numeric code
 * against fixed inclusive bounds.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class ValidateInputText : MonoBehaviour
{
    InputField input;

    void Start()
    {
        input = GetComponent<InputField>();
        // The handler is subscribed in Start, so filtering begins only once this component has
        // started, and nothing unsubscribes it.
        input.onValidateInput += ValidateInput;
    }

    public char ValidateInput(string text, int charIndex, char addedChar)
    {
        // Each half of a surrogate pair is mapped to 0, which no check below accepts, so
        // characters needing two UTF-16 units are rejected.
        if (char.IsSurrogate(addedChar))
            addedChar = (char)0;

        // The order of the checks does not change the result, since any match returns the char
        // unchanged; text and charIndex are never used.
        if (CharChecker.IsAlphabet(addedChar))
            return addedChar;

        if (CharChecker.IsAsciiDigit(addedChar))
            return addedChar;

        if (CharChecker.IsFullwidthKatakana(addedChar))
            return addedChar;

        if (CharChecker.IsHalfSymbol(addedChar))
            return addedChar;

        if (CharChecker.IsHalfwidthKatakana(addedChar))
            return addedChar;

        if (CharChecker.IsHiragana(addedChar))
            return addedChar;

        if (CharChecker.IsKanji(addedChar))
            return addedChar;

        return (char)0;
    }
}

/// <summary>
/// The ranges overlap in places; for example 12448 passes both IsHiragana and IsFullwidthKatakana.
/// </summary>
public static class CharChecker
{
    /// <summary>
    /// 平仮名の判定
    /// </summary>
    public static bool IsHiragana(char c)
    {
        // 12353 <= c && c <= 12447 が読み文字
        // 12540 は「ー」記号
        // 12448 は「゠」（Double hyphen / カタカナ-ひらがな発音記号）

        return (12353 <= c && c <= 12447) || (c == 12540) ||
                (c == 12448);
    }

    /// <summary>
    /// 全角カタカナの判定
    /// </summary>
    public static bool IsFullwidthKatakana(char c)
    {
        // The third range, 12441 to 12444, lies inside the 12353 to 12447 span of IsHiragana, so
        // those codes pass both tests.
        return (12448 <= c && c <= 12543) || (12784 <= c && c <= 12799)
            || (12441 <= c && c <= 12444);
    }

    /// <summary>
    /// 半角カタカナの判定
    /// </summary>
    public static bool IsHalfwidthKatakana(char c)
    {
        return (65381 <= c && c <= 65439);
    }

    /// <summary>
    /// 漢字の判定
    /// </summary>
    public static bool IsKanji(char c)
    {
        return (0x4E00 /*19968*/ <= c && c <= 0x9FCF /*40911*/)
            || (0xF900 /*63744*/ <= c && c <= 0xFAFF /*64255*/)
            || (0x3400 /*13312*/ <= c && c <= 0x4DBF /*19903*/);
    }

    /// <summary>
    /// アラビア数字の判定
    /// </summary>
    public static bool IsAsciiDigit(char c)
    {
        // Two ranges: the ASCII digits and 0xFF10 to 0xFF19.
        return ('0' <= c && c <= '9') || (0xFF10 /*65296*/ <= c && c <= 0xFF19 /*65305*/);
    }

    /// <summary>
    /// 英字の判定
    /// </summary>
    public static bool IsAlphabet(char c)
    {
        return ('A' <= c && c <= 'Z') || (0xFF21 /*65313*/ <= c && c <= 0xFF3A /*65338*/) ||
                       ('a' <= c && c <= 'z') || (0xFF41 /*65345*/ <= c && c <= 0xFF5A /*65370*/);
    }

    /// <summary>
    /// 半角記号の判定
    /// </summary>
    public static bool IsHalfSymbol(char c)
    {
        // These four ASCII ranges cover every code from 32 to 127 except the digits and letters,
        // which fall in the gaps between them.
        return (' ' <= c && c <= '/') || (':' <= c && c <= '@') ||
                       ('[' <= c && c <= '`') || ('{' <= c && c <= 0x7F /*127*/);
    }

}
