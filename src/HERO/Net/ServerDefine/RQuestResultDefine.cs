/*
 * Numbers the quest outcomes from failure to great success.
 */
namespace HERO.Net.ServerDefine
{
    class RQuestResultDefine
    {
        public enum Result
        {
            FAILURE = 0,
            SUCCESS = 1,
            GREAT_SUCCESS = 2
        };
    }
}
