using LitJson;


namespace HERO.Net.Master
{
    /// <summary>
    /// Has no fields of its own; parsing only yields the type.
    /// </summary>
    public class MstSever : MasterDataMember
    {
		/// <summary>
		/// パースする
		/// </summary>
		/// <param name="json"></param>
		/// <returns></returns>
		public override MasterDataMember Parse(JsonReader json)
		{
			return JsonMapper.ToObject<MstSever>(json);
		}
	}
}
