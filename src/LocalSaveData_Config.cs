/*
 * Stores the user's option settings in a LocalSaveData file, each behind a property with its own
 * default: sound volumes, screen level, push toggles, dispatch send and receive options, auto mode
 * and per-slot strategy. A getter returns a fixed default when its key has never been stored, and
 * that default is not written to disk. Every setter stores the value, pushes the three volumes to
 * AudioMixerManager through ApplyConfig, and saves the whole file. The constructor loads the file
 * and then applies the volumes, so audio matches the saved settings as soon as the store exists.
 */
using UnityEngine;

public class LocalSaveData_Config : LocalSaveData
{
    /// <summary>
    /// These strings are the key names stored in the JSON file. Renaming one makes values already
    /// saved under the old name unreachable.
    /// </summary>
    const string KeyBgm = "bgm_val";
    const string KeySe = "se_val";
    const string KeyVoice = "voice_val";
    const string KeyScreenLevel = "screen_level";
    const string KeyIsPushStamina = "push_stamina";
    const string KeyIsPushAssemble = "push_assemble";
    const string KeyIsPushXCrisis = "push_xcrisis";
    const string KeyIsPushAgent = "push_agent";       // HERO2 에이전트 추가.

    /// <summary>
    /// The _Multi keys further down are a separate set with their own names, so changing one of
    /// these does not touch its _Multi counterpart.
    /// </summary>
    const string KeyIsSendAssemble = "send_assemble";                       // 파견 - 보내기 - 어시스트 설정
    const string KeyIsFollowSendAssemble = "follow_send_assemble";			// 파견 - 보내기 - 팔로우 설정
    const string KeyIsReceiveAssemble = "receive_assemble";                 // 파견 - 수신 - 어시스트 설정
    const string KeyIsFollowReceiveAssemble = "follow_receive_assemble";    // 파견 - 수신 - 팔로우 설정
    const string KeyReceiveRankMax = "receive_rank_max";
    const string KeyReceiveRankMin = "receive_rank_min";
    const string KeyIsSendAttributePower = "send_attribute_power";          // 파견 - 보내기 - 추천속성 - 파워 설정
    const string KeyIsSendAttributeTechnique = "send_attribute_technique";  // 파견 - 보내기 - 추천속성 - 테크닉 설정
    const string KeyIsSendAttributeSpeed = "send_attribute_speed";          // 파견 - 보내기 - 추천속성 - 스피드 설정
    const string KeyIsSendAttributePeace = "send_attribute_peace";          // 파견 - 보내기 - 추천속성 - 평화 설정
    const string KeyIsSendAttributeChaos = "send_attribute_chaos";          // 파견 - 보내기 - 추천속성 - 혼돈 설정
    
    /// <summary>
    /// Read and written by the IsSendDispatch and IsFollowSendDispatch properties, even though the
    /// key texts say receive.
    /// </summary>
    const string KeyIsReceiveDispatch = "follower_receive";                 // 팔로워인 경우, 나의 파견 수신 여부
    const string KeyIsFollowReceiveDispatch = "follow_receive";             // 팔로우중인 경우, 나의 파견 수신 여부
    const string KeyIsAutoMode = "auto_mode";								// 오토모드 활성화 여부

    /// <summary>
    /// Used as a prefix: SetStrategy and GetStrategy append "_" and the team position, giving keys
    /// such as "strategy_2".
    /// </summary>
    const string KeyIsStrategy = "strategy";								// 파티 칸 매칭 전략

	const string KeyIsSendAssemble_Multi = "send_assemble_multi";			// 파견 - 보내기 - 어시스트 설정
    const string KeyIsFollowSendAssemble_Multi = "follow_send_assemble_multi";         // 파견 - 보내기 - 팔로우 설정
    const string KeyIsReceiveAssemble_Multi = "receive_assemble_multi";                // 파견 - 수신 - 어시스트 설정
    const string KeyIsFollowReceiveAssemble_Multi = "follow_receive_assemble_multi";   // 파견 - 수신 - 팔로우 설정
    /// <summary>
    /// These two keys begin with "receive_" but back SendRankMax_Multi and SendRankMin_Multi. The
    /// "_multi" suffix keeps them apart from KeyReceiveRankMax and KeyReceiveRankMin, so the single
    /// and multi values do not overwrite each other.
    /// </summary>
    const string KeySendRankMax_Multi = "receive_rank_max_multi";
    const string KeySendRankMin_Multi = "receive_rank_min_multi";
    const string KeyIsSendAttributePower_Multi = "send_attribute_power_multi";         // 파견 - 보내기 - 추천속성 - 파워 설정
    const string KeyIsSendAttributeTechnique_Multi = "send_attribute_technique_multi"; // 파견 - 보내기 - 추천속성 - 테크닉 설정
    const string KeyIsSendAttributeSpeed_Multi = "send_attribute_speed_multi";         // 파견 - 보내기 - 추천속성 - 스피드 설정
    const string KeyIsSendAttributePeace_Multi = "send_attribute_peace_multi";         // 파견 - 보내기 - 추천속성 - 평화 설정
    const string KeyIsSendAttributeChaos_Multi = "send_attribute_chaos_multi";         // 파견 - 보내기 - 추천속성 - 혼돈 설정

    /// <summary>
    /// Load must run before ApplyConfig, or the volumes pushed to the mixer would be the 0.7
    /// defaults instead of the saved values.
    /// </summary>
    public LocalSaveData_Config(string url) : base(url)
    {
        Load();
        ApplyConfig();
    }

    public float Bgm
    {
        get
        {
            // A missing key gives 0.7 instead of GetFloat's 0, so a store with no saved volume
            // starts at 0.7.
            if (Data.ContainsKey(KeyBgm) == false)
                return 0.7f;

            return GetFloat(KeyBgm);
        }
        set
        {
            // The value goes into Data first, so ApplyConfig reads it back through the getter.
            // Save then writes the whole dictionary, including every other pending change.
            Set(KeyBgm, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// SE(Sound Effect) 사운드
    /// </summary>
    public float Se
    {
        get
        {
            if (Data.ContainsKey(KeySe) == false)
                return 0.7f;

            return GetFloat(KeySe);
        }
        set
        {
            Set(KeySe, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// Voice 사운드
    /// </summary>
    public float Voice
    {
        get
        {
            if (Data.ContainsKey(KeyVoice) == false)
                return 0.7f;

            return GetFloat(KeyVoice);
        }
        set
        {
            Set(KeyVoice, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// Screen 레벨
    /// </summary>
    public int ScreenLevel
    {
        get
        {
            // Defaults to 2 when unset. OptimizationManager swaps shaders only when this is 1 or
            // below, so the default leaves materials alone.
            if (Data.ContainsKey(KeyScreenLevel) == false)
                return 2;

            return GetInt(KeyScreenLevel);
        }
        set
        {
            // Like every setter here, this reapplies the volumes and saves the file. ApplyConfig
            // itself changes no graphics.
            Set(KeyScreenLevel, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 푸쉬 스테미너 설정
    /// </summary>
    public bool IsPushStamina
    {
        get
        {
            // Push toggles default to true when unset, so each toggle reads as on until a false is
            // stored.
            if (Data.ContainsKey(KeyIsPushStamina) == false)
                return true;
            return GetBool(KeyIsPushStamina);
        }
        set
        {
            // A bool has no Set overload of its own, so it goes through Set(string, object) and is
            // stored as JSON text. GetBool converts that text back.
            Set(KeyIsPushStamina, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 푸쉬 어셈블 설정
    /// </summary>
    public bool IsPushAssemble
    {
        get
        {
            if (Data.ContainsKey(KeyIsPushAssemble) == false)
                return true;
            return GetBool(KeyIsPushAssemble);
        }
        set
        {
            Set(KeyIsPushAssemble, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 푸쉬 X크라이시스 설정
    /// </summary>
    public bool IsPushXCrisis
    {
        get
        {
            if (Data.ContainsKey(KeyIsPushXCrisis) == false)
                return true;
            return GetBool(KeyIsPushXCrisis);
        }
        set
        {
            Set(KeyIsPushXCrisis, value);
            ApplyConfig();
            Save();
        }
    }
    
    public bool IsPushAgent
    {
        get
        {
            if (Data.ContainsKey( KeyIsPushAgent ) == false )
                return true;

            return GetBool( KeyIsPushAgent );
        }
        set
        {
            Set( KeyIsPushAgent, value );
            ApplyConfig();
            Save();
        }
    }
    

    /// <summary>
    /// 파견 수신 어시스트 설정
    /// </summary>
    public bool IsReceiveAssemble
    {
        get
        {
            // The single receive options default to true when their keys are missing, like the
            // send options further down.
            if (Data.ContainsKey(KeyIsReceiveAssemble) == false)
                return true;
            return GetBool(KeyIsReceiveAssemble);
        }
        set
        {
            Set(KeyIsReceiveAssemble, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 수신 팔로우 설정
    /// </summary>
    public bool IsFollowRecieveAssemble
    {
        get
        {
            if (Data.ContainsKey(KeyIsFollowReceiveAssemble) == false)
                return true;
            return GetBool(KeyIsFollowReceiveAssemble);
        }
        set
        {
            Set(KeyIsFollowReceiveAssemble, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 수신 팔로우 랜크
    /// </summary>
    public int ReceiveRankMax
    {
        get
        {
            // Rank bounds default to 0 when unset, the same value GetInt returns for a missing
            // key. Nothing checks that the maximum is at least the minimum.
            if (Data.ContainsKey(KeyReceiveRankMax) == false)
                return 0;
            return GetInt(KeyReceiveRankMax);
        }
        set
        {
            Set(KeyReceiveRankMax, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 수신 팔로우 랜크
    /// </summary>
    public int ReceiveRankMin
    {
        get
        {
            if (Data.ContainsKey(KeyReceiveRankMin) == false)
                return 0;
            return GetInt(KeyReceiveRankMin);
        }
        set
        {
            Set(KeyReceiveRankMin, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 어시스트 설정
    /// </summary>
    public bool IsSendAssemble
    {
        get
        {
            // Each send option is its own key and defaults to true, so an unsaved store reads
            // every send and attribute toggle as on.
            if (Data.ContainsKey(KeyIsSendAssemble) == false)
                return true;
            return GetBool(KeyIsSendAssemble);
        }
        set
        {
            Set(KeyIsSendAssemble, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 팔로우 설정
    /// </summary>
    public bool IsFollowSendAssemble
    {
        get
        {
            if (Data.ContainsKey(KeyIsFollowSendAssemble) == false)
                return true;
            return GetBool(KeyIsFollowSendAssemble);
        }
        set
        {
            Set(KeyIsFollowSendAssemble, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 추천속성 파워 설정
    /// </summary>
    public bool IsSendAttributePower
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributePower) == false)
                return true;
            return GetBool(KeyIsSendAttributePower);
        }
        set
        {
            Set(KeyIsSendAttributePower, value);
            ApplyConfig();
            Save();
        }
    }
    /// <summary>
    /// 파견 보내기 추천속성 테크닉 설정
    /// </summary>
    public bool IsSendAttributeTechnique
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributeTechnique) == false)
                return true;
            return GetBool(KeyIsSendAttributeTechnique);
        }
        set
        {
            Set(KeyIsSendAttributeTechnique, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 추천속성 스피드 설정
    /// </summary>
    public bool IsSendAttributeSpeed
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributeSpeed) == false)
                return true;
            return GetBool(KeyIsSendAttributeSpeed);
        }
        set
        {
            Set(KeyIsSendAttributeSpeed, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 추천속성 평화 설정
    /// </summary>
    public bool IsSendAttributePeace
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributePeace) == false)
                return true;
            return GetBool(KeyIsSendAttributePeace);
        }
        set
        {
            Set(KeyIsSendAttributePeace, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 추천속성 혼돈 설정
    /// </summary>
    public bool IsSendAttributeChaos
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributeChaos) == false)
                return true;
            return GetBool(KeyIsSendAttributeChaos);
        }
        set
        {
            Set(KeyIsSendAttributeChaos, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 팔로워인 경우, 나의 파견 수신 여부
    /// </summary>
    public bool IsSendDispatch
    {
        get
        {
            // Backed by the key "follower_receive", so saved values for this property live under
            // that string.
            if (Data.ContainsKey(KeyIsReceiveDispatch) == false)
                return true;
            return GetBool(KeyIsReceiveDispatch);
        }
        set
        {
            Set(KeyIsReceiveDispatch, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 팔로우중인 경우, 나의 파견 수신 여부
    /// </summary>
    public bool IsFollowSendDispatch
    {
        get
        {
            if (Data.ContainsKey(KeyIsFollowReceiveDispatch) == false)
                return true;
            return GetBool(KeyIsFollowReceiveDispatch);
        }
        set
        {
            Set(KeyIsFollowReceiveDispatch, value);
            ApplyConfig();
            Save();
        }
    }

    public int AutoMode
    {
        get
        {
            // Auto mode is stored as an int and reads 0 when unset.
            if (Data.ContainsKey(KeyIsAutoMode) == false)
                return 0;
            return GetInt(KeyIsAutoMode);
        }
        set
        {
            Set(KeyIsAutoMode, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// Each team position gets its own key; for example, teamPos 3 writes "strategy_3". Any int is
    /// accepted as a position.
    /// </summary>
    public void SetStrategy(int teamPos, int value)
    {
        string keystr = KeyIsStrategy + "_" + teamPos;
        Set(keystr, value);
        ApplyConfig();
        Save();
    }

    public int GetStrategy(int teamPos)
    {
        string keystr = KeyIsStrategy + "_" + teamPos;
        // A slot that was never set reads as 1 without anything being written.
        if (Data.ContainsKey(keystr) == false)
            return 1; // 전략 매칭 순서대로
        return GetInt(keystr);
    }

    //multi
    public bool IsSendAssemble_Multi
    {
        get
        {
            // The _Multi settings are independent of the single ones: setting IsSendAssemble
            // leaves IsSendAssemble_Multi unchanged.
            if (Data.ContainsKey(KeyIsSendAssemble_Multi) == false)
                return true;
            return GetBool(KeyIsSendAssemble_Multi);
        }
        set
        {
            Set(KeyIsSendAssemble_Multi, value);
            ApplyConfig();
            Save();
        }
    }

    public bool IsFollowSendAssemble_Multi
    {
        get
        {
             if (Data.ContainsKey(KeyIsFollowSendAssemble_Multi) == false)
                return true;
             return GetBool(KeyIsFollowSendAssemble_Multi);
        }
        set
        {
            Set( KeyIsFollowSendAssemble_Multi, value );
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 추천속성 파워 설정
    /// </summary>
    public bool IsSendAttributePower_Multi
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributePower_Multi) == false)
                return true;
            return GetBool(KeyIsSendAttributePower_Multi);
        }
        set
        {
            Set(KeyIsSendAttributePower_Multi, value);
            ApplyConfig();
            Save();
        }
    }

    public bool IsSendAttributeTechnique_Multi
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributeTechnique_Multi) == false)
                return true;
            return GetBool(KeyIsSendAttributeTechnique_Multi);
        }
        set
        {
            Set(KeyIsSendAttributeTechnique_Multi, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 추천속성 스피드 설정
    /// </summary>
    public bool IsSendAttributeSpeed_Multi
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributeSpeed_Multi) == false)
                return true;
            return GetBool(KeyIsSendAttributeSpeed_Multi);
        }
        set
        {
            Set(KeyIsSendAttributeSpeed_Multi, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 추천속성 평화 설정
    /// </summary>
    public bool IsSendAttributePeace_Multi
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributePeace_Multi) == false)
                return true;
            return GetBool(KeyIsSendAttributePeace_Multi);
        }
        set
        {
            Set(KeyIsSendAttributePeace_Multi, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// 파견 보내기 추천속성 혼돈 설정
    /// </summary>
    public bool IsSendAttributeChaos_Multi
    {
        get
        {
            if (Data.ContainsKey(KeyIsSendAttributeChaos_Multi) == false)
                return true;
            return GetBool(KeyIsSendAttributeChaos_Multi);
        }
        set
        {
            Set(KeyIsSendAttributeChaos_Multi, value);
            ApplyConfig();
            Save();
        }
    }

    public int SendRankMax_Multi
    {
        get
        {
            // Reads the key "receive_rank_max_multi" and gives 0 when it is unset.
            if (Data.ContainsKey(KeySendRankMax_Multi) == false)
                return 0;
            return GetInt(KeySendRankMax_Multi);
        }
        set
        {
            Set(KeySendRankMax_Multi, value);
            ApplyConfig();
            Save();
        }
    }

    public int SendRankMin_Multi
    {
        get
        {
            // Reads the key "receive_rank_min_multi" and gives 0 when it is unset.
            if (Data.ContainsKey(KeySendRankMin_Multi) == false)
                return 0;
            return GetInt(KeySendRankMin_Multi);
        }
        set
        {
            Set(KeySendRankMin_Multi, value);
            ApplyConfig();
            Save();
        }
    }

    /// <summary>
    /// Only the three volumes are pushed out; the other settings are just stored for other code to
    /// read through the properties. Every setter calls this, so changing any option, even a push
    /// toggle, reassigns all three volumes.
    /// </summary>
    private void ApplyConfig()
    {
        AudioMixerManager.BgmVolume = Bgm;
        AudioMixerManager.SeVolume = Se;
        AudioMixerManager.VoVolume = Voice;
     }
}
