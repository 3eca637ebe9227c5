/*
 * Builds script text per adv_id from rows of tabular cinema data. Each row is split by
 * UpdateCommdandList into the shared m_commandList and then read by position through
 * CommandTo_s32. ConvCmds stores step commands under adv_id and step_id, ConvBalloon stores
 * balloon blocks under adv_id and balloon_id, and ConvInfos joins a step header, that step's
 * commands and its balloon into m_commandAdvs. ConvCmds and ConvBalloon rows have to be processed
 * before the ConvInfos rows that refer to them, because the lookups return empty strings for
 * anything not yet stored.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;



/************************************************************************************
 *
 *	シネマデータ確認ビュー
 *  V1:2016/02/015　エクセルシネマファイルを参照してコマンド一覧を作成する
 ***********************************************************************************/



	public class CinemaViewerScene : UIBase {

	/// <summary>
	/// The instance.
	/// </summary>
	static CinemaViewerScene instance;

	//コマンド保存
	Dictionary<string,string> m_commandAdvs = null;
	/// <summary>
	/// Keyed by adv_id, then step_id; each value is the joined command lines of that step.
	/// </summary>
	Dictionary<string,Dictionary<string,string>> m_commandCmds = null;
	/// <summary>
	/// Keyed by adv_id, then balloon_id; each value is the joined balloon blocks.
	/// </summary>
	Dictionary<string,Dictionary<string,string>> m_commandBalloon = null;
	/// <summary>
	/// Tokens of the row most recently passed to UpdateCommdandList; every CommandTo_ call reads
	/// from this list.
	/// </summary>
	List<string> m_commandList = null;

	void Awake() {
		// The static field keeps the instance that ran Awake most recently.
		instance = this;
	}

	// Use this for initialization
	IEnumerator Start () {
		yield return null;
	}
	
	void ConvInfos(string text){
		// Columns used: 0 is adv_id, 1 is step_id and 2 is balloon_id. A row that contains the
		// backticked adv_id column name is taken as a header and skipped.
		if (text.IndexOf("`adv_id`") >= 0){
			return;
		}

		UpdateCommdandList(text);
		string adv_id = CommandTo_s32(0);
		string step_id = CommandTo_s32(1);
		string balloon_id = CommandTo_s32(2);
		AddCommandAdvs(adv_id, string.Format("\t// ************************************************************\n"));
		AddCommandAdvs(adv_id, string.Format("\t// step_id={0}\n",step_id));
		AddCommandAdvs(adv_id, string.Format("\t// ************************************************************\n"));
		// Empty when ConvCmds has stored nothing for this adv_id and step_id, so the header is
		// then written with no commands under it.
		string cmd = GetCommandCmds(adv_id,step_id);
		AddCommandAdvs(adv_id, cmd);

		// A blank balloon_id column means the step has no balloon, so the lookup is skipped.
		if(!string.IsNullOrEmpty(balloon_id)){
			string balloon = GetCommandBalloon(adv_id,balloon_id);
			AddCommandAdvs(adv_id, balloon);
		}
		AddCommandAdvs(adv_id, "\n");
	}
	void AddCommandAdvs(string adv_id , string cmd){
		if(m_commandAdvs == null){
			m_commandAdvs = new Dictionary<string,string>();
		}
		if(!m_commandAdvs.ContainsKey(adv_id)){
			// Seeding with an empty string lets the += append, and text for one adv_id builds up
			// in call order.
			m_commandAdvs[adv_id] = string.Empty;
		}
		m_commandAdvs[adv_id]+= cmd;
	}

	void ConvBalloon(string text){
		if (text.IndexOf("`adv_id`") >= 0){
			return;
		}

		UpdateCommdandList(text);

		// Columns: 0 is adv_id and 1 is balloon_id; 2 and 8 fill the two values after 下, and 9
		// becomes the balloon body.
		string adv_id = CommandTo_s32(0);
		string balloon_id = CommandTo_s32(1);
		string cmd = string.Format("\t●吹き出し\t\t\t\t\t下, {0}, {1}\n\t\t{2}\n\t●終了\n",
			CommandTo_s32(2),
			CommandTo_s32(8),
			CommandTo_s32(9)
			);
		AddCommandBalloon(adv_id,balloon_id,cmd);
	}
	void AddCommandBalloon(string adv_id ,string balloon_id, string cmd){
		if(m_commandBalloon == null){
			m_commandBalloon = new Dictionary<string ,Dictionary<string,string>>();
		}
		if(!m_commandBalloon.ContainsKey(adv_id)){
			m_commandBalloon[adv_id] = new Dictionary<string,string>();
		}
		if(!m_commandBalloon[adv_id].ContainsKey(balloon_id)){
			m_commandBalloon[adv_id][balloon_id] = string.Empty;
		}
		// A repeated adv_id and balloon_id pair adds a second block instead of replacing the
		// first.
		m_commandBalloon[adv_id][balloon_id]+= cmd;
	}
	string GetCommandBalloon(string adv_id ,string balloon_id){
		if(m_commandBalloon == null){
			m_commandBalloon = new Dictionary<string ,Dictionary<string,string>>();
		}
		if(!m_commandBalloon.ContainsKey(adv_id)){
			return string.Empty;
		}
		if(!m_commandBalloon[adv_id].ContainsKey(balloon_id)){
			return string.Empty;
		}
		return m_commandBalloon[adv_id][balloon_id];
	}
	//ステップ毎会話情報を解析する
	void ConvCmds(string text){
		if (text.IndexOf("`adv_id`") >= 0){
			return;
		}
		UpdateCommdandList(text);
		
		string adv_id = CommandTo_s32(0);
		string step_id = CommandTo_s32(1);
		// ひとつの会話情報の複数情報を解析する
		string command_string = CommandTo_s32(3);
		char[] spliter = {'&'};
		string[] args = command_string.Split(spliter, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < args.Length; i++)
		{
			args[i] = args[i].Replace("'", string.Empty);
			args[i] = args[i].Replace("##", string.Empty);
			args[i] = args[i].Replace("\n", "\n\t\t");
			args[i] = args[i].Trim();
			
			// 背景
			if (args[i].IndexOf("bg") >= 0){
				if (args[i].IndexOf("fadein") >= 0){
					// フェード
					Regex reg = new Regex("(?<bg_name>\\S+):\\S+");
					foreach (Match m in reg.Matches(args[i])){
						string cmd = string.Format("\t■背景変更\t\t\t\t\tBG/{0}\n", m.Groups["bg_name"].Value);
						cmd+= string.Format("\t■スクリーン生成\t\t\tBG/{0}\n", m.Groups["bg_name"].Value);
						AddCommandCmds(adv_id,step_id,cmd);
					}
					continue;
				}
			}
			
			// スクリーン
			if (args[i].IndexOf("ss") >= 0){
				if (args[i].IndexOf("move") >= 0){
					Regex reg = new Regex("(?<ss_name>\\S+):\\S+");
					foreach (Match m in reg.Matches(args[i])){
						string cmd = string.Format("\t■スクリーン生成\t\t\tSS/{0}\n", m.Groups["ss_name"].Value);
						AddCommandCmds(adv_id,step_id,cmd);
					}
					continue;
				}
			}
			// SE
			if (args[i].IndexOf("se") >= 0){
				Regex reg = new Regex("(?<se_name>\\S+):\\S+");
				foreach (Match m in reg.Matches(args[i])){
					string cmd = string.Format("\t■SE再生\t\t\t\t\t{0}\n", m.Groups["se_name"].Value);
					AddCommandCmds(adv_id,step_id,cmd);
				}
				continue;
			}
			
			// BGM
			if (args[i].IndexOf("bgm") >= 0){
				// Only one to three digits in front of a colon are taken as the BGM name.
				Regex reg = new Regex("(?<bgm_name>\\d{1,3}):\\S+");
				foreach (Match m in reg.Matches(args[i])){
					string cmd = string.Format("\t■BGM再生\t\t\t\t\t{0}\n", m.Groups["bgm_name"].Value);
					AddCommandCmds(adv_id,step_id,cmd);
				}
				continue;
			}
			// キャラクター
			if (args[i].IndexOf("fadein") >= 0){
				// Character ids are runs of at least nine digits followed by a colon.
				Regex reg = new Regex("(?<ch_name>\\d{9,}):\\S+");
				foreach (Match m in reg.Matches(args[i])){
					string cmd = string.Format("\t■キャラクター生成\t\t\t中, CH/{0}\n", m.Groups["ch_name"].Value);
					AddCommandCmds(adv_id,step_id,cmd);
				}
			}
		}
		return;
	}
	void AddCommandCmds(string adv_id ,string step_id, string cmd){
		if(m_commandCmds == null){
			m_commandCmds = new Dictionary<string ,Dictionary<string,string>>();
		}
		if(!m_commandCmds.ContainsKey(adv_id)){
			m_commandCmds[adv_id] = new Dictionary<string,string>();
		}
		if(!m_commandCmds[adv_id].ContainsKey(step_id)){
			m_commandCmds[adv_id][step_id] = string.Empty;
		}
		// Commands for one step build up in the order their pieces and matches are found.
		m_commandCmds[adv_id][step_id]+= cmd;
	}
	string GetCommandCmds(string adv_id ,string step_id){
		if(m_commandCmds == null){
			m_commandCmds = new Dictionary<string ,Dictionary<string,string>>();
		}
		if(!m_commandCmds.ContainsKey(adv_id)){
			return string.Empty;
		}
		if(!m_commandCmds[adv_id].ContainsKey(step_id)){
			return string.Empty;
		}
		return m_commandCmds[adv_id][step_id];
	}

	/// <summary>
	/// Load the command list.
	/// </summary>
	void UpdateCommdandList(string text){
		// Example: "(1,2,'x')" splits into 1, 2 and 'x', and quote removal leaves 1, 2 and x.
		char[] spliter = {',', '\t', '\r','(',')'};
		string[] args = text.Split(spliter, System.StringSplitOptions.RemoveEmptyEntries);
		// The list is replaced on every call, so tokens from earlier rows are dropped.
		m_commandList = new List<string>();
		for (int i = 0; i < args.Length; i++){
			args[i] = args[i].Replace("'", string.Empty);
			args[i] = args[i].Replace("##", string.Empty);
			args[i] = args[i].Replace("\n", "\n\t\t");
			args[i] = args[i].Trim();		
			m_commandList.Add(args[i]);
		}
	}
	
	/// <summary>
	///  指定したインデックス位置の値を数値に変換して返す.
	///   インデックス位置に存在しない場合は、０を返す.
	/// </summary>
	/// <returns>The test_ by n32.</returns>
	/// <param name="idx">Index.</param>
	int CommandTo_n32(int idx){
		// An out-of-range index gives 0; a token that is not an integer makes int.Parse throw.
		return m_commandList.Count <= idx ? 0 : int.Parse(m_commandList[idx]);
	}
	/// <summary>
	///  指定したインデックス位置の値をStringで返す.
	///   インデックス位置に存在しない場合は、空文字を返す.
	/// </summary>
	/// <returns>The test_ by n32.</returns>
	/// <param name="idx">Index.</param>
	string CommandTo_s32(int idx){
		return   m_commandList.Count <= idx ? string.Empty : m_commandList[idx];
	}
}
