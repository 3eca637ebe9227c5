using UnityEngine;

namespace HERO
{
	/// <summary>
	/// チュートリアルデータクラス
	/// </summary>
	public class TutorialData
	{
		// コンストラクタ
		public TutorialData( Net.ResDTutorial.Tutorial res )
		{
			UpdateFrom( res );
		}

		// コンストラクタ
		public TutorialData( int tutorial_no )
		{
			// Built from a number alone when progress is recorded on the client without a
			// response.
			TutorialNo = tutorial_no;
		}

		/// <summary>
		/// チュートリアル番号取得
		/// </summary>
		public int TutorialNo { get; private set; }

		/// <summary>
		/// データ更新
		/// </summary>
		/// <param name="res"></param>
		public void UpdateFrom( Net.ResDTutorial.Tutorial res )
		{	
			TutorialNo = res.tutorial_no;
		}
	}
}
