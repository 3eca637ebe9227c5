/*
 * Extends NetworkManager with the client's game state. It owns one holder object per kind of
 * server data (user, characters, teams, items, models, energy, tutorial, gasha steps, gasha) and
 * exposes each holder through a static property. Awake registers the instance and builds the
 * holders, and the static UpdateFrom overloads route each response type to the matching holder's
 * own UpdateFrom. Before a response is parsed, OnPreParseResponseData takes the master-data
 * entries out of it and writes them to files instead.
 */
namespace HERO.Net {

using System.Collections.Generic;
using LitJson;

public class HERONetwork : NetworkManager 
{
	/// <summary>
	/// Set in Awake. Every static property below returns null until then.
	/// </summary>
	private static HERONetwork instance = null;

    private UserData m_userData;
    private CharInfo m_charInfo;
    private TeamInfo m_teamInfo;
    private ItemInfo m_itemInfo;
    private ModelInfo m_modelInfo;
    private EnergyInfo m_energyInfo;
    private TutorialInfo m_tutorialInfo;
    private GashaStepInfo m_gashaStepInfo;  // Gasha Step Info.
    private GashaInfo m_gashaInfo;

    /// <summary>
    /// Each property reads through the static instance and yields null while no HERONetwork has
    /// woken.
    /// </summary>
    public static UserData UserData { get { return (HERONetwork.instance == null) ? null : HERONetwork.instance.m_userData; } }
    public static CharInfo CharInfo { get { return (HERONetwork.instance == null) ? null : HERONetwork.instance.m_charInfo; } }
    public static TeamInfo TeamInfo { get { return (HERONetwork.instance == null) ? null : HERONetwork.instance.m_teamInfo; } }
    public static ItemInfo ItemInfo { get { return (HERONetwork.instance == null) ? null : HERONetwork.instance.m_itemInfo; } }
    public static ModelInfo ModelInfo { get { return (HERONetwork.instance == null) ? null : HERONetwork.instance.m_modelInfo; } }
    public static EnergyInfo EnergyInfo { get { return (HERONetwork.instance == null) ? null : HERONetwork.instance.m_energyInfo; } }
    public static TutorialInfo TutorialInfo { get { return (HERONetwork.instance == null) ? null : HERONetwork.instance.m_tutorialInfo; } }
    // 뽑기 관련 정보.
    public static GashaStepInfo GashaStepInfo { get { return (HERONetwork.instance == null) ? null : HERONetwork.instance.m_gashaStepInfo; } }
    public static GashaInfo GashaInfo { get { return (HERONetwork.instance == null) ? null : HERONetwork.instance.m_gashaInfo; } }

    /// <summary>
    /// Precondition: Awake must have run, because each overload dereferences the static property
    /// without a null check.
    /// </summary>
    public static void UpdateFrom(ResDUser res) { HERONetwork.UserData.UpdateFrom(res); }
    public static void UpdateFrom(ResDChar res) { HERONetwork.CharInfo.UpdateFrom(res); }
    public static void UpdateFrom(ResDTeam res) { HERONetwork.TeamInfo.UpdateFrom(res); }
    public static void UpdateFrom(ResDItem res) { HERONetwork.ItemInfo.UpdateFrom(res); }
    public static void UpdateFrom(ResDModel res) { HERONetwork.ModelInfo.UpdateFrom(res); }
    public static void UpdateFrom(ResDEnergy res) { HERONetwork.EnergyInfo.UpdateFrom(res); }
    /// <summary>
    /// Virtual money responses update UserData, the same holder that receives ResDUser.
    /// </summary>
    public static void UpdateFrom(ResDVmoney res) { HERONetwork.UserData.UpdateFrom(res); }
    public static void UpdateFrom(ResDTutorial res) { HERONetwork.TutorialInfo.UpdateFrom(res); }
    public static void UpdateFrom(ResDGashaStep res) { HERONetwork.GashaStepInfo.UpdateFrom(res); }
    public static void UpdateFrom(ResDGasha res) { HERONetwork.GashaInfo.UpdateFrom(res); }

    public static UserAccountData UserAccount { get; private set; }

    /// <summary>
    /// Replaces the API and asset base URLs with the ones the server sent in this client response.
    /// </summary>
    public static void UpdateFrom(ResClient client)
    {
        HERONetwork.CurrentServerURL = client.api_url;
        HERONetwork.CurrentAssetURL = client.assets_url;              
    }

    protected override void Awake()
	{
		// The instance is registered before base.Awake runs. Anything reached through the static
		// properties during base.Awake finds the instance but its holders are still null, because
		// they are created below.
		HERONetwork.instance = this;
		base.Awake();

        this.m_userData = new UserData();
        this.m_charInfo = new CharInfo();
        this.m_teamInfo = new TeamInfo();
        this.m_itemInfo = new ItemInfo();
        this.m_modelInfo = new ModelInfo();
        this.m_energyInfo = new EnergyInfo();
        this.m_tutorialInfo = new TutorialInfo();
        this.m_gashaStepInfo = new GashaStepInfo(); // Gasha Step Info.
        this.m_gashaInfo = new GashaInfo();

        // Account data lives in its own file under the permanent directory path.
        UserAccount = new UserAccountData(ClientDefine.PermanentDirectoryPath + "/00000001.dat");       
        // Adds the POPUP and MASTER keys to the response cache's ignore list.
        ResponseCache.IgnoreList.Add("POPUP");
        ResponseCache.IgnoreList.Add("MASTER");
    }

    // Response 데이터 파싱을 수행하기 전, Data변수의 캐시해야하는 데이터를 분류함.
    public override void OnPreParseResponseData(Dictionary<string, char[]> data)
    {
        // Casts the indexes 0 through 27 to Master.MasterData.ID and uses each name as a response
        // key. An index with no named member prints as its digits and matches no key.
        const int MASTER_DATA_COUNT = 28;
        for (int i = 0; i < MASTER_DATA_COUNT; ++i)
        {
            string masterDataId = ((Master.MasterData.ID)i).ToString();
            if (data.ContainsKey(masterDataId))
            {
                // Each entry found is written to a file and removed from data, so the later parse
                // no longer handles it. Removing inside the loop is allowed because the loop walks
                // indexes, not the dictionary.
                Master.MasterDataManager.SharedInstance.WriteToFile(masterDataId, data[masterDataId]);
                data.Remove(masterDataId);
                // Requests a generation-0 collection after each removed entry.
                System.GC.Collect(0);
            }
        }
    }
    
    protected void Start()
    {
    }
}

} // namespace HERO.Net 
