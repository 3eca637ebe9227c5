/*
 * Starts a 0.3-second fade-in and initializes StoreManager when the scene starts. BuyConsumable
 * asks StoreManager to buy a consumable product by its id. It then writes a message for the
 * resulting purchase state into the result Text.
 */
using UnityEngine;
// Adds the Stores namespace in order to access StoreManager
using UnityEngine.UI;

/// <summary>
/// 課金システムサンプル。継承先
/// </summary>
public class Store : MonoBehaviour
{
    /// <summary>
    /// This must be assigned, because the purchase callback writes to it.
    /// </summary>
    public Text result;

    // Use this for initialization
    void Start ()
	{
        FadeManager.FadeIn( 0.3f, null );

        //初期化
        StoreManager.Init();
    }

    public void BuyConsumable()
    {
        //消費型の場合
        StoreManager.Purchase( "snd_taldator0298_herotamashii_1",
                               delegate ( StoreManager.ePurchaseState state )
                               {
                                    // Any state not matched below leaves the previous message on
                                    // screen.
                                    switch( state )
                                    {
                                        case StoreManager.ePurchaseState.UnInit:
                                            result.text = "初期化に失敗しました";
                                            break;
                                        case StoreManager.ePurchaseState.PurchaseFailed:
                                            result.text = "エラーが発生しました";
                                            break;
                                        case StoreManager.ePurchaseState.Succes:
                                            result.text = "処理完了";
                                            break;
                                    }
                                } );
    }
}
