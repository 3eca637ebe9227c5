using UnityEngine;
using System.Collections.Generic;

namespace HERO
{
	/// <summary>
	/// チュートリアルインフォクラス
	/// </summary>
	public class TutorialInfo
	{
		// クラスの初期化
		public TutorialInfo()
		{
			TutorialList = new List<TutorialData> ();
		}

		/// <summary>
		/// チュートリアルデータのリスト取得
		/// </summary>
		public List<TutorialData> TutorialList { get; private set; }

		/// <summary>
		/// チュートリアルデータ取得
		/// </summary>
		/// <param name="no">チュートリアル番号</param>
		/// <returns>データ</returns>
		public TutorialData GetDataFromNo( int no  )
		{
			return TutorialList.Find( i=>i.TutorialNo == no );
		}

		/// <summary>
		/// チュートリアルがクリアされているか確認
		/// </summary>
		/// <param name="tutorial"></param>
		/// <returns>クリアされているならtrue</returns>
		public bool IsClear(Tutorial tutorial)
		{
			int tutorial_no = (int)tutorial;
			// A tutorial counts as cleared as soon as its number is in the list.
			return GetDataFromNo(tutorial_no) != null;
		}

		/// <summary>
		/// データ更新
		/// </summary>
		/// <param name="tutorial_no"></param>
		public void UpdateFrom( int tutorial_no  )
		{
			// Already-recorded numbers are ignored, so the list holds no duplicates and is never
			// cleared.
			TutorialData tutorialData = GetDataFromNo( tutorial_no );
			if(tutorialData != null)
			{
				// 見つかった場合
				return;
			}
			
			TutorialList.Add( new TutorialData( tutorial_no ) );
			
		}

		/// <summary>
		/// データ更新
		/// </summary>
		/// <param name="res"></param>
		public void UpdateFrom( Net.ResDTutorial res  )
		{
			// Only adds numbers not yet present; cleared entries that are missing from the
			// response stay.
			foreach( Net.ResDTutorial.Tutorial resTutorial in res.TutorialList)
			{
				TutorialData tutorialData = GetDataFromNo( resTutorial.tutorial_no );
				if(tutorialData != null)
				{
					// 見つかった場合
					continue;
				}
				
				TutorialList.Add( new TutorialData( resTutorial ) );
			}
		}
		
	}
}
