/*
 * Shows tips from master data, one at a time. Activating asks for a new batch of TipsCreateNum
 * entries and shows the first. Each touch start moves to the next tip, wrapping at the end.
 */
using System;
using System.Collections.Generic;
using HERO.Net.Master;
using static HERO.Net.Master.MstTips;
using UnityEngine;
using UnityEngine.UI;


public class TipsManager : UIBase
{
        List<Data> m_tipsList = null;

        int m_currentTipsIndex;
        [SerializeField]
        int TipsCreateNum = 5;
        public void SetActive(bool enable)
        {
                // Activation is skipped when tips can't be loaded, so the object keeps its
                // previous active state.
                if( enable ){
                        bool ok = Init();
                        if(ok == false){
                            return;
                        }
                }
                gameObject.SetActive( enable );
        }

        bool Init()
        {
                if(MasterDataManager.Master == null || MasterDataManager.Master.m_tips == null)
                {
                    return false;
                }

                // A new batch is requested on every activation, not kept from the last one.
                m_tipsList = MasterDataManager.Master.m_tips.TipsDataRandom(TipsCreateNum);
                if(m_tipsList == null || m_tipsList.Count <= 0)
                {
                    return false;
                }

                m_currentTipsIndex = 0;

                SetTipsInfo(m_currentTipsIndex);

                return true;
        }

        void SetTipsInfo(int tipsIndex)
        {
                var tipsMessage = string.Empty;
                var tipsTitle = string.Empty;

                // An index past the list blanks both text fields instead of throwing.
                if(tipsIndex< m_tipsList.Count)
                {
                    tipsMessage = m_tipsList[tipsIndex].message;
                    tipsTitle = m_tipsList[tipsIndex].title;
                }

                GetComponentFromName<Text>("@Text").text = tipsMessage;
                GetComponentFromName<Text>("@Title").text = tipsTitle;
        }

        private void Next()
        {
                m_currentTipsIndex++;
                // Wraps around: with 5 tips, index 4 advances to 0.
                if(m_currentTipsIndex>= m_tipsList.Count)
                {
                        m_currentTipsIndex = 0;
                }
                SetTipsInfo(m_currentTipsIndex);
        }
        void Update()
        {
            // Any touch start advances, as long as the object is active and updating.
            if( AppUtil.GetTouchInfo() == AppUtil.TouchInfo.Began )
            {
                Next();
            }
        }
}
