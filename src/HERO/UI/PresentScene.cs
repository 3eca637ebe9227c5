/*
 * Holds the present box's working list and paging state, and keeps the page label, the left and
 * right page buttons, the empty-box text and the bulk-receive button in step with them. Awake
 * copies the cached server presents into PresentList and publishes the instance. Start sets page
 * 1, refreshes the widgets, hands the list to the scroll view, fades in and may start the
 * tutorial. Row and scroll-view components change PresentList, PageNo and CreateEndListCount
 * through sInstance and then call SetInfomation.
 */
using UnityEngine;
using UnityEngine.UI;
 
using System;
using System.Collections;
using System.Collections.Generic;
 
namespace HERO.UI
{
    public class PresentScene : UIBase
    {
        public const int CreateLimit = 10;
        /// <summary>
        /// Rounds up to ten presents per page through integer division: 25 presents give (24 / 10)
        /// + 1 = 3, and 10 give 1. An empty list gives (-1 / 10) + 1 = 1, because C# division
        /// truncates toward zero.
        /// </summary>
        public int MaxPageNum() {
                return ((PresentList.Count - 1) / CreateLimit) + 1;
        }

        public static PresentScene sInstance { get; private set; }
        public List<Net.ResDPresent.Present> PresentList = new List<Net.ResDPresent.Present>();
        /// <summary>
        /// Index just past the last present drawn on the current page; the scroll view advances and
        /// rewinds it when paging or removing.
        /// </summary>
        public int CreateEndListCount { get; set; }
        public int PageNo { get; set; }

        /// <summary>
        /// Searches from the end and removes only the last entry with the given id; an unknown id
        /// leaves the list unchanged.
        /// </summary>
        public void RemoveElement(int id)
        {
            int toDelete = -1;
            for (int i = PresentList.Count - 1; i >= 0; i--) {
                if (PresentList[i].present_id == id) {
                    toDelete = i;
                    break;
                }
            }
            if (toDelete != -1) {
                PresentList.RemoveAt(toDelete);
            }
        }

        bool PlayedSE;

        void Awake()
        {
            sInstance = this;
            PlayedSE = false;
            // This is a new list, so removing received presents here does not shrink the cached
            // response collection.
            PresentList = new List<Net.ResDPresent.Present>(Net.NetworkManager.ResponseCache.d_present.Presents);

        }

        IEnumerator Start()
        {
            //プレゼントページ
            PageNo = 1;

            // PageNo must be set first because the page label and the left button read it.
            SetInfomation();

            GetComponentFromName<CreatePresentItem>("@PrersentScrollview").Init(PresentList);

            yield return FadeManager.FadeIn(0.3f);

			if (!TutorialManager.IsClear(HERO.Tutorial.Present))
			{
				//チュートリアル
				TutorialManager.Play(Tutorial.Present);
			}

        }

        public void SetInfomation()
        {
            if (0 < PresentList.Count)
            {
                GetComponentFromName<Text>("@NoPrezentText").gameObject.SetActive(false);
                GetComponentFromName<Button>("@CollectivelyButton").interactable = true;
            }
            else
            {
                GetComponentFromName<Text>("@NoPrezentText").gameObject.SetActive(true);
                GetComponentFromName<Button>("@CollectivelyButton").interactable = false;
            }
            GetComponentFromName<Text>("@PageNoText").text = PageNo.ToString() + " / " + MaxPageNum().ToString();

            if (1 < PageNo)
            {
                GetComponentFromName<RectTransform>("@ChangeLeftPageButton").gameObject.SetActive(true);
            }
            else
            {
                GetComponentFromName<RectTransform>("@ChangeLeftPageButton").gameObject.SetActive(false);
            }

            // The right button needs more than one page of data, presents after CreateEndListCount
            // that are not yet shown, and a current page that is not the last.
            if (CreateLimit < PresentList.Count &&
                CreateEndListCount < PresentList.Count &&
                PageNo != MaxPageNum()
                )
            {
                GetComponentFromName<RectTransform>("@ChangeRightPageButton").gameObject.SetActive(true);
            }
            else
            {
                GetComponentFromName<RectTransform>("@ChangeRightPageButton").gameObject.SetActive(false);
            }
        }

        public void ClosePresentSceneButton_OnClick()
        {

            // With PlayedSE, repeated clicks play the sound only once.
            if( !PlayedSE )
            {
                SEManager.Play("se102");
            }
            PlayedSE = true;

            // /home/で戻った時にサーバー上の最新情報を取得
            HomeIconManager.ReReqHomeInfo("Present");
        }
    }
}
