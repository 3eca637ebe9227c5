/*
 * Drives the account transfer code popups: an input screen, a confirmation screen and a completion
 * screen. Init shows the user ID and clears the input. It wires cancel buttons that hide their
 * screen, and an OK button that checks the code length, copies the code to the confirmation screen
 * and wires that screen's OK. Confirming encrypts the entered text and runs IEReqUserPasswd. That
 * coroutine sends the code, waits for the network to go idle and fills the completion labels. On
 * success it opens the completion screen, whose OK closes all three screens.
 */
using System.Collections;
using HERO;
using HERO.Net;
using UnityEngine;
using UnityEngine.UI;

public class TransferPopupManager : UIBase
{
    public void Init()
    {
        //IDナンバー
        GetComponentFromName<Text>("@IDNumber").text = HERONetwork.UserData.UserId;

        //パスワード入力欄クリア
        GetComponentFromName<InputField>("@TransPassInputField").text = string.Empty;

        //引継ぎコード入力画面 キャンセルボタン
        GetComponentFromName<Button>("@InputCancelButton").onClick.RemoveAllListeners();
        // Handlers are removed before adding, so calling Init again does not stack duplicate
        // listeners; each button here follows the same pattern.
        GetComponentFromName<Button>("@InputCancelButton").onClick.AddListener(() =>
                                                                               {
                                                                                   SEManager.Play("se102");

                                                                                   GetComponentFromName<RectTransform>("@TransferPopup").gameObject.SetActive(false);
                                                                               });

        //最終確認画面 キャンセルボタン
        GetComponentFromName<Button>("@ComfirmCancelButton").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@ComfirmCancelButton").onClick.AddListener(() =>
                                                                                 {
                                                                                     SEManager.Play("se102");

                                                                                     GetComponentFromName<RectTransform>("@ConfirmPopup").gameObject.SetActive(false);
                                                                                 });

        //引継ぎコード入力画面 OKボタン//
        GetComponentFromName<ButtonEx>("@InputOkButton").RemoveAllOnClickAction();
        GetComponentFromName<ButtonEx>("@InputOkButton").AddOnClickAction(() =>
                                                                          {
                                                                              SEManager.Play("se101");

                                                                              // The length is read from the @InputText label, not
                                                                              // from the InputField, and must be 6 to 12
                                                                              // characters inclusive: 5 is rejected with a popup,
                                                                              // while 6 and 12 pass.
                                                                              if (6 <= GetComponentFromName<Text>("@InputText").text.Length && GetComponentFromName<Text>("@InputText").text.Length <= 12)
                                                                              {
                                                                                  //パスワード
                                                                                  GetComponentFromName<Text>("@passward").text = GetComponentFromName<Text>("@InputText").text;

                                                                                  GetComponentFromName<Button>("@ConfirmOkButton").onClick.RemoveAllListeners();
                                                                                  // This confirm handler is rewired each time a valid
                                                                                  // code is entered, and it encrypts whatever
                                                                                  // @InputText holds at the moment it is pressed.
                                                                                  GetComponentFromName<Button>("@ConfirmOkButton").onClick.AddListener(() =>
                                                                                                                                                       {
                                                                                                                                                           SEManager.Play("se101");

                                                                                                                                                           // 暗号化
                                                                                                                                                           string strEncode = AESEncryptUtil.EncryptRJ256(GetComponentFromName<Text>("@InputText").text);

                                                                                                                                                           // Sending runs as a coroutine so the popup can wait
                                                                                                                                                           // for the request without blocking the frame.
                                                                                                                                                           StartCoroutine(IEReqUserPasswd(strEncode));
                                                                                                                                                       });
                                                                                  // The confirmation screen is shown only after its OK
                                                                                  // handler is in place.
                                                                                  GetComponentFromName<RectTransform>("@ConfirmPopup").gameObject.SetActive(true);
                                                                              }
                                                                              else
                                                                              {
                                                                                  PopupManager.Create<PopupOK>("PopupOK").Init("引継ぎコードは\n6文字以上12文字以内で\n入力してください。");
                                                                              }
                                                                          });
    }

    // ユーザーパスワード編集 APIコール
    private IEnumerator IEReqUserPasswd(string pass)
    {
        var isError = false;
        var api     = new ReqUserPasswd();
        api.user_passwd   = pass;
        // isError is set by the finish callback and is read only after the wait loop below.
        api.OnFinishEvent += bError => isError = bError;

        // After ConnectBy, the coroutine yields one frame at a time while NetworkManager.IsExec is
        // true.
        NetworkManager.ConnectBy(api);
        while (NetworkManager.IsExec) yield return null;

        //IDナンバー&IDパスワード
        GetComponentFromName<Text>("@_IDNumber").text  = HERONetwork.UserData.UserId;
        // The completion label gets the plain entered text, not the encrypted one; these labels
        // are filled before the error check, so they change even when the request failed.
        GetComponentFromName<Text>("@_Passward").text  = GetComponentFromName<Text>("@InputText").text;

        // The complete popup opens only when the request did not fail.
        if (isError) yield break;
        GetComponentFromName<RectTransform>("@CompletePopup").gameObject.SetActive(true);

        GetComponentFromName<Button>("@OkButton").onClick.RemoveAllListeners();
        // The completion OK closes the confirmation, completion and input screens, leaving the
        // popup ready for the next Init.
        GetComponentFromName<Button>("@OkButton").onClick.AddListener(() =>
                                                                                     {
                                                                                         SEManager.Play("se101");

                                                                                         //最終確認画面
                                                                                         GetComponentFromName<RectTransform>("@ConfirmPopup").gameObject.SetActive(false);

                                                                                         //引き継ぎ完了
                                                                                         GetComponentFromName<RectTransform>("@CompletePopup").gameObject.SetActive(false);

                                                                                         //引継ぎコード入力画面
                                                                                         GetComponentFromName<RectTransform>("@TransferPopup").gameObject.SetActive(false);
                                                                                     });

        // Unity treats a yielded bool like null and resumes after one frame; nothing here reads
        // the value.
        yield return !isError;
    }
}
