/*
 * Collects a birth date typed as eight digits, validates it, asks for confirmation and sends it
 * encrypted to the server. Init must run first, since it stores the text field and wires the
 * buttons. OK starts SendBirthDay, which checks the date and opens the confirmation popup. Yes
 * starts ExecAPI, and its result opens the shared result popup; on success, that popup's OK runs
 * EndAction, which ends in Suicide. The input OK button stays disabled from submission until the
 * user is sent back to input.
 */
using DG.Tweening;
using HERO;
using HERO.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class BirthDayPopUpManager : PopupOK
{
    private Action EndAction = null;
    private Text birthday = null;

    // うるう年判定用
    private int[] limit_days = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

    // Use this for initialization
    public void Init(Action endEvent = null)
    {
        EndAction = endEvent;
        // Appended after the caller's callback, so on success the callback runs first and the
        // object is destroyed after it; with a null endEvent, EndAction is just Suicide.
        EndAction += Suicide;
        birthday = GetComponentFromName<Text>("@InputText", true);
        var terms = GetComponentFromName<Button>("@TermsButton", true);
        terms.onClick.AddListener(() => {
            SEManager.Play("se101");
            WebViewManager.Open(WebViewURLType.TermsOfService);
        });
        var cancel = GetComponentFromName<Button>("@CancelButton", true);
        cancel.onClick.AddListener(() => {
            SEManager.Play("se102");
            Suicide();
        });
        var ok = GetComponentFromName<Button>("@InputOkButton", true);
        ok.onClick.AddListener(() => {
            SEManager.Play("se101");
            // Coroutines here are started by name, so renaming SendBirthDay or ExecAPI breaks
            // these buttons without a compile error.
            StartCoroutine("SendBirthDay");
        });
        var popup = GetComponentFromName<RectTransform>("@ConfrimPopUp", true);
        var yes = GetComponentFromName<Button>("@Confrim_YesButton", true);
        yes.onClick.AddListener(() => {
            SEManager.Play("se101");
            StartCoroutine("ExecAPI");
            popup.gameObject.SetActive(false);
        });
        var no = GetComponentFromName<Button>("@Confrim_NoButton", true);
        no.onClick.AddListener(() => {
            SEManager.Play("se102");
            popup.gameObject.SetActive(false);
            // SendBirthDay disabled the button before showing this popup, so declining must turn
            // it back on.
            ok.enabled = true;
        });
    }
    // 完了＆キャンセル
    private void Suicide()
    {
        Destroy(gameObject);
    }

    private IEnumerator SendBirthDay()
    {
        var ok = GetComponentFromName<Button>("@InputOkButton", true);
        // Blocks repeat submissions until a popup hands control back to input.
        ok.enabled = false;

        // 日付が正しくない時の挙動
        if (!CheckBirthDay())
            yield break;

        var caution = GetComponentFromName<Text>("@CautionText", true);
        // The fixed Substring offsets rely on CheckBirthDay having passed exactly eight
        // characters; for example, 19900315 becomes 1990年03月15日 followed by the notice.
        caution.text = birthday.text.Substring(0, 4) + "年" + birthday.text.Substring(4, 2) + "月" + birthday.text.Substring(6, 2) + "日" + "\n\n" + "※確定後は変更ができません。";
        var popup = GetComponentFromName<RectTransform>("@ConfrimPopUp", true);
        popup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens the error popup and returns false at the first failing rule. The exact parse runs
    /// first, so a nonexistent day such as the thirtieth of February, or non-digit text, is
    /// rejected before the substring-based checks.
    /// </summary>
    private bool CheckBirthDay()
    {
        //入力されたバースデーが実在しない月を含んでいないか
        if (!DateTime.TryParseExact(birthday.text, "yyyyMMdd",CultureInfo.CurrentCulture,DateTimeStyles.None ,out _))
        {
            CallPopUp();
            return false;
        }
        // 入力されたバースデーの桁数が間違っていないか
        if (birthday.text.Length != 8)
        {
            CallPopUp();
            return false;
        }
        // 入力されたバースデーが未来を示していないか
        var target = birthday.text;
        // Formatted like the input so both compare as equal-length digit strings, whose text order
        // follows date order. A result of 1 means the input sorts after the server's today; today
        // itself gives 0 and passes.
        var now = NetworkManager.ServerTime.ToString("yyyyMMdd");
        if (String.Compare(target, now) == 1)
        {
            CallPopUp();
            return false;
        }
        // 西暦チェック
        var date = birthday.text.Substring(0, 2);
        // Only the 19 and 20 prefixes pass, which limits years to 1900 through 2099.
        if (date != "19" && date != "20")
        {
            CallPopUp();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Shows one result popup in two modes: check false shows the error text, and check true swaps
    /// it for the completion text. A null Action sends OK back to input by clearing the field and
    /// re-enabling the input OK button; otherwise OK runs Action.
    /// </summary>
    private void CallPopUp(bool check = false, Action Action = null)
    {
        if (check)
        {
            GetComponentFromName<RectTransform>("@ErrorText", true).gameObject.SetActive(false);
            GetComponentFromName<RectTransform>("@CompleteText", true).gameObject.SetActive(true);
        }

        else
        {
            GetComponentFromName<RectTransform>("@ErrorText", true).gameObject.SetActive(true);
        }

        var popup = GetComponentFromName<RectTransform>("@CompletePopUp", true);
        var button = GetComponentFromName<Button>("@OkButton", true);
        // The popup is reused across calls, so old handlers are cleared and only the latest mode's
        // handler runs.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            if (Action == null)
            {
                SEManager.Play("se101");
                var ok = GetComponentFromName<Button>("@InputOkButton", true);
                ok.enabled = true;
                var input = GetComponentFromName<InputField>("@BirthDayInputField", true);
                input.text = string.Empty;
                popup.gameObject.SetActive(false);
            }
            else
            {
                SEManager.Play("se101");
                Action();
            }
        });

        popup.gameObject.SetActive(true);
    }

    private IEnumerator ExecAPI()
    {
        // 20202020、を2020-20-20みたいな形式にしています。 
        string encBirthday = birthday.text.Insert(4, "-");
        encBirthday = encBirthday.Insert(7, "-");

        encBirthday = AESEncryptUtil.EncryptRJ256(encBirthday);

        // APIに投げる処理 encBirthdayを使って読んで下さい。  
        var api = new ReqUserBirthday();
        api.birthday = encBirthday;
        // Registered before ConnectBy. Success opens the completion popup, whose OK runs
        // EndAction; failure returns to input without a popup.
        api.OnFinishEvent += (bool bError) =>
        {
            if (!bError)
            {
                CallPopUp(true, EndAction);
            }
            else
            {
                var ok = GetComponentFromName<Button>("@InputOkButton", true);
                ok.enabled = true;
                var input = GetComponentFromName<InputField>("@BirthDayInputField", true);
                input.text = string.Empty;
                Debug.LogError("birthday : " + encBirthday + "  うまくいきませんでした");
            }
        };
        NetworkManager.ConnectBy(api);

        // Keeps the coroutine alive until NetworkManager reports no request running.
        while (NetworkManager.IsExec) {
            yield return null;
        }
    }
}
