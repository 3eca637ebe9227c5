/*
 * Request for "Mission/info" declared outside the HERO.Net namespace; IsValid only defers to
 * HERO.Net.ReqBase.
 */
using HERO.Net.Master;

/// <summary>リクエスト : ミッション一覧</summary>
public class ReqMissionInfo : HERO.Net.ReqBase
{
    // -- メソッド --

    public ReqMissionInfo()
    { }
    public override string ApiName() { return "Mission/info"; }
    public override bool IsValid()
    {
        if (false == base.IsValid()) { return false; }

        return true;
    }
}
