namespace HERO.Net.Master
{
    /// <summary>
    /// ローカルにバージョンのみを保持する.
    /// </summary>
    public class MasterDataVersion : LocalSaveData
    {
        /// <summary>
        /// Saved versions are read when the object is built, so callers can compare at once.
        /// </summary>
        public MasterDataVersion(string url) : base(url)
        {
            this.Load();
        }

        /// <summary>
        /// バージョン情報を更新して、保存
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="versionText">バージョン</param>
        public void Update(string key, string versionText)
        {
            this.Set(key, versionText);

            this.Save();
        }

        /// <summary>
        /// バージョン情報と比較して最新の常態かどうか判断する
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="versionText">バージョン</param>
        /// <returns></returns>
        public bool IsLatestEdition(string key, string versionText)
        {
            return this.Data.ContainsKey(key) && ((string)this.Data[key]) == versionText ? true : false;
        }

        /// <summary>
        /// バージョン情報を削除する(デバッグ用)
        /// </summary>
        public void DebugRemoveAll()
        {
            this.Data.Clear();

            this.Save();
        }
    }
}
