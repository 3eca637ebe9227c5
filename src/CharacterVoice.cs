/*
 * Builds voice clip paths of the form "<folder>/<enum name>" and plays them through VOManager. The
 * folder comes from the main team's slot 1 character, from a given character number, or from a
 * controller's VoicePath.
 */
using UnityEngine;

public static class CharacterVoice
{

    #region voiceEnum
    /// <summary>
    /// Play uses each member's name as the clip file name, so renaming a member changes the path it
    /// plays. Reordering members does not.
    /// </summary>
    public enum Voice
    {
        title_call,         //タイトル

        login_bonus,        //ログインボーナス
        event_login_bonus,  //イベントログインボーナス

        home_boot_01,       //ホーム起動
        home_boot_02,
        home_boot_03,
        home_boot_04,
        home_back,
        home_tap_01,        //ホームタップ
        home_tap_02,
        home_tap_03,

        battle_start,       //バトル開始

        dead,               //壊れ
        game_over,          //負け
        retry,              //引き分け
        victory,            //勝ち

        damage_01,          //被弾
        damage_02,
        damage_03,
        damage_04,

        dush,               //ダッシュ

        player_entry,       //味方参加
        enemy_entry,        //敵参加

        attack_01,          //通常攻撃成功
        attack_02,
        attack_03,
        attack_04,

        skill_01,           //スキル
        skill_02,
        skill_03,
        skill_04,

        sp_skill_01,        //必殺
        sp_skill_02,
        sp_skill_03,
        sp_skill_04,

        plus_ultra_01,      //PLus Ultra
        plus_ultra_02,

        call_attack_01,     //要請攻撃成功
        call_attack_02,
        call_attack_03,
        call_attack_04,

        res_attack_01,      //救助成功
        res_attack_02,
        res_attack_03,
        res_attack_04,

        get,                //ゲットしたとき
        rarity_up,          //ランクアップしたとき
        deck_in,            //編成された時
        ready,              //出撃タップ
        departure,          //出撃用

        relation_up_01,     //支援UP
        relation_up_02,
        great_success,      //大成功した時
        complete,           //プレイアブル終了した時
        present,            //プレゼント
        a_call_open,        //アッセンブルコールOPEN
        villains,           //敵の拠点

        skill_05,
        skill_06,
        skill_07,
        skill_08,
        skill_09,
        skill_10 
    };
    #endregion

    public static AudioSource Play(Voice voice)
    {
        // Uses the character in slot 1 of main team 1. An empty slot yields null and no sound.
        HERO.TeamData teamData = HERO.Net.HERONetwork.TeamInfo.GetDataFromMain((byte)1);
        HERO.CharacterData data = teamData.GetCharacterDataFromPosition((byte)1);
        if (data == null)
        {
            return null;
        }
        return Play(voice, (int)data.CharacterCN);
    }

    public static AudioSource Play(Voice voice, int char_cn)
    {
        // "d4" zero-pads the number: 12 with home_tap_01 gives "0012/home_tap_01". 12345 stays
        // five digits.
        string path = string.Format("{0}/{1}", char_cn.ToString("d4"), voice.ToString());
        return VOManager.Play(path);
    }

    public static AudioSource Play(Voice voice, CharacterController character_controller)
    {
        if (character_controller == null)
        {
            return null;
        }

        // VoicePath is used verbatim, so the default "0001" with victory gives "0001/victory".
        string path = string.Format("{0}/{1}", character_controller.VoicePath, voice.ToString());
        return VOManager.Play(path);
    }
}
