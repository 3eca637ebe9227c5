/*
 * Describes a request named Debug, which ToString serializes to JSON with its check_json list
 * included.
 */
namespace HERO.Net
{
	using System.Collections.Generic;

	public class DebugJson : ReqBase
	{
		public class Debug
		{
			public string name;
		}

		public DebugJson()
		{

		}


		public override string ApiName()
		{
			return "Debug";
		}

		public List<Debug> check_json { get; set; }

		/// <summary>
		/// Adds no checks beyond those of the base class.
		/// </summary>
		public override bool IsValid()
		{
			if (!base.IsValid())
			{
				return false;
			}

			return true;
		}

		public override string ToString()
		{
			return LitJson.JsonMapper.ToJson(this);
		}
	}
}
