/*
 * Turns the error or warning of the cached network response into a system popup with a warning
 * sound. It also holds a table from server warning codes to Japanese descriptions.
 * ShowWarningPopup checks the error first and only then the warning, so one call creates at most
 * one popup. A code in ignoreErrorCode suppresses that entry, and the next one is then checked.
 */
using System;
using System.Collections.Generic;
using HERO.Net;


namespace HERO
{
	public static class WarningData
	{
		/// <summary>
		/// Both read fields of NetworkManager.RecentResponseCache, so the popup reflects whatever
		/// response that cache holds when called.
		/// </summary>
		public static ResWarning GetWarning() { return NetworkManager.RecentResponseCache.warning; }
		public static ResError GetError() { return NetworkManager.RecentResponseCache.error; }

		/// <summary>警告情報表示</summary>
		public static bool ShowWarningPopup(Action didTapOk = null, List<string> ignoreErrorCode = null)
		{
			var error = GetError();
			if (error != null)
			{
				// errorのcode確認
				bool flag = true;

				if (ignoreErrorCode != null)
				{
					foreach (var code in ignoreErrorCode)
					{
						// Codes match only as exact, case-sensitive strings.
						if (code == error.code)
						{
							flag = false;
							break;
						}
					}
				}

				if (flag)
				{
					// The body is a fixed heading, shared with the warning case, followed by the
					// server's raw code and message, each on its own line.
					var message = "通信エラーが発生しました。\n\n";
					message += string.Format("code : {0}", error.code) + "\n";
					message += string.Format("message : {0}", error.message) + "\n";

					SEManager.Play("Sys_034_Warning");

					// didTapOk is handed to the popup's Init; returning true means a popup was
					// created.
					PopupManager.Create<PopupOK>("PopupSystemErrorOK").Init(message, didTapOk);
					return true;
				}
			}

			// Reached when there is no error or its code was ignored, so an ignored error lets a
			// warning show instead.
			var warning = GetWarning();
			if (warning != null)
			{
				// warningのcode確認
				bool flag = true;

				// The same list is checked against the warning code.
				if (ignoreErrorCode != null)
				{
					foreach (var code in ignoreErrorCode)
					{
						if (code == warning.code)
						{
							flag = false;
							break;
						}
					}
				}

				if (flag)
				{
					var message = "通信エラーが発生しました。\n\n";
					message += string.Format("code : {0}", warning.code) + "\n";
					message += string.Format("message : {0}", warning.message)+ "\n";
		
					SEManager.Play("Sys_034_Warning");

					// Uses the same popup prefab and sound as the error case.
					PopupManager.Create<PopupOK>("PopupSystemErrorOK").Init(message, didTapOk);
					return true;
				}
			}

			// False means no popup was created: neither entry exists, or each one present was
			// ignored.
			return false;
		}

		/// <summary>
		/// Maps a warning code to a fixed Japanese description; a null warning, an unlisted code
		/// and the two codes with empty entries all give an empty string.
		/// </summary>
		private static string GetWarningMessage(ResWarning warning)
		{
			if (warning == null) return string.Empty;

			// Matching uses the whole code string, made of a prefix such as inf, wrn or err, an
			// area tag and a three-digit number.
			switch (warning.code)
			{
			case "inf_usr_001":	return "接続先のクライアントが変更になりました";
			case "inf_usr_002":	return "アプリケーションのバージョンが変わりました";
			case "wrn_inp_001":	return "オペレーションが存在しません";
			case "wrn_inp_002":	return "入力パラメータの型が不正";
			case "wrn_inp_003":	return "入力パラメータが不足";
			case "wrn_inp_004":	return "入力パラメータが空";
			case "wrn_inp_005":	return "存在しないパラメータが指定された";
			case "wrn_inp_006":	return "1000以下の引数は受け取れない";
			case "wrn_inp_007":	return "該当IDのユーザが存在しない";
			case "wrn_inp_008":	return "既に音声再生履歴が登録されている";
			case "wrn_inp_009":	return "編成番号が1～5の範囲外";
			case "wrn_inp_010":	return "渡されたオプションスキルの数がおかしい";
			case "wrn_inp_011":	return "所持していないオプションスキルが指定された";
			case "wrn_usr_001":	return "ログインIDまたはパスワードが間違っている、 または既に登録されているログインIDが指定された";
			case "wrn_usr_002":	return "一時的にアクセス不能となっている";
			case "wrn_usr_003":	return "所有するユニット数の規定値を超えている";
			case "wrn_usr_004":	return "所持スターンの数が不足";
			case "wrn_usr_005":	return "変更先アイコンを所持していない";
			case "wrn_usr_006":	return "所持していないユニットが指定された";
			case "wrn_mst_001":	return "該当IDのマスターデータが存在しない";
			case "wrn_dbg_001":	return "デバッグ用のAPI呼出に失敗";
			case "wrn_api_001":	return "期間不正";
			case "wrn_api_002":	return "日付不正";
			case "wrn_api_003":	return "通貨種別不正";
			case "wrn_api_004":	return "支払い数不正";
			case "wrn_ses_001":	return "該当IDのセッションレスポンスデータが存在しない";
			case "wrn_ses_002":	return "該当IDのセッションルームレスポンスデータが存在しない";
			case "wrn_cpr_001":	return "決められた種別コードではなかった";
			case "wrn_cpr_002":	return "決められた種別コードで取得したデータではなかった";
			case "wrn_cpr_003":	return "3Wayロジック処理で該当データが1件も取れなかった";
			case "wrn_gsh_001":	return "ガシャ確率の合計が0以下";
			case "wrn_uni_001":	return "該当IDのユニット強化前情報が存在しない";
			case "wrn_uni_002":	return "同じユニットが素材リストに含まれている";
			case "wrn_uni_003":	return "素材ユニットにお気に入りユニットが含まれていた";
			case "wrn_uni_004":	return "複数の進化素材ユニットの場合、全素材に共通のジョブが所持されていない";
			case "wrn_uni_005":	return "レア度が1～5の範囲外";
			case "wrn_uni_006":	return "追加スキルの合計スロット数をはみ出した";
			case "wrn_uni_007":	return "既にレベルMAX";
			case "wrn_uni_008":	return "該当IDの履歴が存在しない";
			case "wrn_uni_009":	return "強化の必要素材数が足りない";
			case "wrn_eqp_001":	return "該当IDのロールデータにエクイップデータが存在しない";
			case "wrn_eqp_002":	return "該当IDのエクイップデータに＋値が振ってあるスキルが存在しない";
			case "wrn_frg_001":	return "3Wayロジック処理で該当データが1件も取れない";
			case "wrn_frg_002":	return "該当IDのフラグメントデータが存在しない";
			case "wrn_frg_003":	return "購入処理でクラウドストア上の商品が存在しない";
			case "wrn_frg_004":	return "購入処理でスターンの上限を超えてしまった";
			case "wrn_frg_005":	return "無料スターンの残が足りない";
			case "wrn_frg_006":	return "有料スターンが足りません";
			// These listed codes return the same empty string as an unknown code.
			case "wrn_frg_007":	return string.Empty;
			case "wrn_frg_008":	return string.Empty;
			case "wrn_bup_001":	return "該当IDのバックアップデータが存在しない";
			case "wrn_bup_002":	return "該当バックアップIDに対し、条件を満たさないデータの型が含まれている";
			case "wrn_bup_003":	return "NormalセーブでGrayの個数が多い";
			case "wrn_mil_001":	return "該当IDのマイリストデータが存在しない";
			case "wrn_mil_002":	return "該当IDのマイリストからぶら下がっているプライスデータが存在しない";
			case "wrn_cnt_001":	return "3桁区切りではない";
			case "wrn_cnt_002":	return "括弧が対になっていない";
			case "wrn_cnt_003":	return "グレイ、スカイシークレットが混ざってない";
			case "wrn_prc_001":	return "該当IDのプライスデータが存在しない";
			case "wrn_prc_002":	return "該当プライスデータが存在しない";
			case "wrn_cmp_001":	return "該当IDのクラウドストア情報が存在しない";
			case "wrn_cmp_002":	return "クラウドストア情報にデータが存在しない";
			case "wrn_cmp_003":	return "過剰請求状態を確認したが、加工針金が登録されていない";
			case "wrn_cmp_004":	return "該当加工支援パラメータに加工＋情報が存在しない";
			case "wrn_cmp_005":	return "加工支援パラメータが存在しない";
			case "wrn_cmp_006":	return "呼出した加工支援パラメータの開催回数が993";
			case "wrn_cmp_007":	return "加工支援に該当するプライスIDが192以下";
			case "wrn_sel_001":	return "MstIDに該当する選択BGMデータが存在しない";
			case "wrn_sel_002":	return "MstIDに該当する選択サウンドエフェクトデータが存在しない";
			case "wrn_sel_003":	return "ユーザーのBGMが開放されていない";
			case "wrn_sel_004":	return "該当IDのBGM情報が存在しない";
			case "wrn_sel_005":	return "該当IDのレンチ情報が存在しない";
			case "wrn_sel_006":	return "BGM、Seの登録台数制限をオーバーした";
			case "wrn_itm_001":	return "該当IDのアイテムデータが存在しない";
			case "wrn_itm_002":	return "アイテムの購入数はMAXを超えている";
			case "wrn_itm_003":	return "所持アイテム数が保存可能数超過";
			case "wrn_itm_004":	return "購入スターン数が負債保存可能数超過";
			case "wrn_itm_005":	return "加工針金が足りない";
			// Several codes in this block share one description, so the text alone cannot tell
			// them apart.
			case "wrn_qst_001":	return "該当IDのイベント用マスターデータが存在しない";
			case "wrn_qst_002":	return "該当IDのイベントステータスデータが存在しない";
			case "wrn_qst_003":	return "該当IDのイベント用マスターデータが存在しない";
			case "wrn_qst_004":	return "該当IDのイベントステータスデータが存在しない";
			case "wrn_qst_005":	return "該当IDのイベント用マスターデータが存在しない";
			case "wrn_qst_006":	return "該当IDのイベントステータスデータが存在しない";
			case "wrn_qst_007":	return "イベント開催前";
			case "wrn_qst_008":	return "イベント終了";
			case "wrn_qst_009":	return "ランキングのスコアが登録できない";
			case "wrn_qst_010":	return "ランキングのスコアが登録できない";
			case "wrn_qst_011":	return "ランキングのスコアが登録できない";
			case "wrn_qst_012":	return "ランキングのスコアが登録できない";
			case "wrn_qst_013":	return "現在ランキング報酬受取不可能";
			case "wrn_qst_014":	return "既にランキング報酬受取済み";
			case "wrn_trl_001":	return "該当IDのトレジャーハントマスター情報が存在しない";
			case "wrn_shp_001":	return "交換ポイント数が足りない";
			case "wrn_shp_002":	return "交換品の入れ替え回数の上限に達している";
			case "wrn_shp_003":	return "現在のシーズンのダンジョンが存在しない";
			case "wrn_shp_004":	return "NEWアルバム解放ダンジョンが口開け前";
			case "wrn_shp_005":	return "平常伝言者がないのでストーリーを共有できる人がいません";
			case "wrn_shp_006":	return "普通の仲間が存在しないので本文を共有できる人がいません";
			case "wrn_shp_007":	return "該当IDのユーザの交換品情報データが存在しない";
			case "wrn_shp_008":	return "該当IDのユーザの交換品情報データが存在しない";
			case "wrn_shp_009":	return "該当IDのユーザの交換品情報データが存在しない";
			case "wrn_shp_010":	return "該当IDのユーザの交換品情報データが存在しない";
			case "wrn_shp_011":	return "該当IDのシーズンデータの交換品情報データが存在しない";
			case "wrn_fnd_001":	return "フレンドのプラスオーバー";
			case "wrn_fnd_002":	return "申請等の上限を超えている";
			case "wrn_fnd_003":	return "１日のフレンド申請のリミット";
			case "wrn_fnd_004":	return "そのような検索ＩＤのユーザはＤＢ上に存在しない";
			case "wrn_fnd_005":	return "既にフレンドユーザー";
			case "wrn_fnd_006":	return "フレンド欄が満員で登録できない";
			case "wrn_fnd_007":	return "申請リストの上限";
			case "wrn_fnd_008":	return "自分が非承諾でそのユーザーが待機中";
			case "wrn_fnd_009":	return "既にフレンド申請中";
			case "wrn_fnd_010":	return "そのユーザーがフレンド一覧が満員で申請が受け取れない";
			case "wrn_fnd_011":	return "自分がフレンド一覧が満員で申請が受け取れない";
			case "wrn_fnd_012":	return "既に承認済み";
			case "wrn_fnd_013":	return "そのユーザーの自動承認一覧が満員で登録できない";
			case "wrn_fnd_014":	return "自分の自動承認欄が満員で登録できない";
			case "wrn_lgb_001":	return "LINEゲストキャラ関係データが存在しない";
			case "wrn_lgb_002":	return "該当IDのフレンドプログラムの参加情報が存在しない";
			// Codes with the err prefix sit in the same table and are looked up through a
			// ResWarning like the rest.
			case "err_dbs_001":	return "Error5102不整合発生→Error911";
			case "err_dbs_002":	return "ログイン連動資金情報が存在しない";
			case "err_dbs_003":	return "念の為他の部分にもチェック入れてます";
			case "err_dbs_004":	return "争奪不正終了ぽ・・・？";
			}

			return string.Empty;
		}

		/// <summary>リクエストリトライ確認ダイアログ表示</summary>
		public static void ShowRetryRequestPopup(ReqBase request, Action didTapYes = null, Action didTapNo = null)
		{
			// Plays the same warning sound as ShowWarningPopup.
			SEManager.Play("Sys_034_Warning");
		}
	}
}
