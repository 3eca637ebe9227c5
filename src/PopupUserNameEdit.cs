/*
 * Lets the player edit the user name and send it to the server. Init prefills the field with a
 * default when no name is stored, otherwise with the stored name filtered by PictographInvalid,
 * and wires Cancel and Done. DidTapOk trims and checks the input, then starts IEReqUserName. That
 * coroutine waits for a yes/no confirmation, sends ReqUserName and polls NetworkManager until it
 * finishes. Only on success does it run the OK callback and destroy the popup; a cancel or an
 * error leaves the popup open for another try.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using HERO.Net;

public class PopupUserNameEdit : UIBase
{
    private System.Action m_didTapOk;
    private System.Action m_didTapCancel;

    /// <summary>
    /// Reads and writes the input field on every access; nothing is cached.
    /// </summary>
    public string Name
    {
        get { return GetComponentFromName<InputField>("@UserNameField", true).text; }
        set { GetComponentFromName<InputField>("@UserNameField", true).text = value; }
    }

    public void Init(
        System.Action didTapOk = null,
        System.Action didTapCancel = null
    )
    {
        m_didTapOk = didTapOk;
        m_didTapCancel = didTapCancel;

        if (string.IsNullOrEmpty(HERONetwork.UserData.Name))
        {
            Name = "ヒーローの卵";
        }
        else
        {
            Name = PictographInvalid();
        }

        GetComponentFromName<Button>("@NameEditCancel", true).onClick.AddListener(() => { DidTapCancel(); });
        GetComponentFromName<ButtonEx>("@NameEditDone", true).AddOnClickAction(() => { DidTapOk(); });

        GetComponentFromName<Text>("@StartDescription", true).text = Localization.Get("AlwaysNameChangeOK");
    }

    private void DidTapCancel()
    {
        SEManager.Play("se102");

        if (m_didTapCancel != null)
        {
            m_didTapCancel();
        }

        Destroy(gameObject);
    }

    private void DidTapOk()
    {
        string name = GetComponentFromName<InputField>("@UserNameField", true).text;
        name = name.Trim();
        if (string.IsNullOrEmpty(name))
        {
            SEManager.Play("se103");

            PopupManager.Create<PopupOK>("PopupOK")
                .Init("ユーザー名は入力必須です。");

            return;
        }

        // Length counts UTF-16 code units after trimming, so 10 characters pass and 11 are
        // rejected.
        if (name.Length > 10)
        {
            SEManager.Play("se103");

            PopupManager.Create<PopupOK>("PopupOK")
                .Init("ユーザー名は11文字以上設定できません。");

            return;
        }

        SEManager.Play("se101");

        // Started by method name with the trimmed string as its argument.
        StartCoroutine("IEReqUserName", name);
    }

    /// <summary>
    /// Copies the stored name, keeping only characters that one of the CharChecker tests accepts.
    /// Surrogates, such as either half of an emoji, are dropped before any test. If every character
    /// is rejected, the result is an empty string.
    /// </summary>
    private string PictographInvalid()
    {
        string str = string.Empty;

        char c;
        string name = HERONetwork.UserData.Name;
        for (int i = 0; i < name.Length; i++)
        {
            c = name[i];

            if (char.IsSurrogate(c)) continue;
            
            if (CharChecker.IsAlphabet(c))
            {
                str += c;
            }
            else if (CharChecker.IsAsciiDigit(c))
            {
                str += c;
            }
            else if (CharChecker.IsFullwidthKatakana(c))
            {
                str += c;
            }
            else if (CharChecker.IsHalfSymbol(c))
            {
                str += c;
            }
            else if (CharChecker.IsHalfwidthKatakana(c))
            {
                str += c;
            }
            else if (CharChecker.IsHiragana(c))
            {
                str += c;
            }
            else if (CharChecker.IsKanji(c))
            {
                str += c;
            }
        }

        return str;
    }

    private IEnumerator IEReqUserName(string name)
    {
        bool bWait = true;
        bool bCancel = false;
        PopupManager.Create<PopupYN>("PopupYN")
            .Init(
                string.Format("ユーザー名は {0} でよろしいですか？", name),
                () => { bWait = false; },
                () => { bWait = false; bCancel = true; }
            );

        // Polls once per frame until either button of the confirmation popup clears bWait.
        while (bWait)
        {
            yield return null;
        }

        if (bCancel == true) yield break;

        bool isError = false;
        ReqUserName api = new ReqUserName();
        api.name = name;
        // The handler only records the outcome. The loop below waits for NetworkManager.IsExec to
        // turn false before reading it.
        api.OnFinishEvent += (bError) =>
        {
            isError = bError;
        };
        NetworkManager.ConnectBy(api);
        while (NetworkManager.IsExec)
        {
            yield return null;
        }

        // On error the popup stays open, and no message is shown from here.
        if (isError) yield break;

        if (m_didTapOk != null)
        {
            m_didTapOk();
        }

        Destroy(gameObject);
        yield break;
    }
}
