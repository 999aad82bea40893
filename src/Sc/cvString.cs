using XLua;

namespace Sc
{
    //---------------------------------------------
    /// <summary>
    /// Value
    /// </summary>
    public class cvString : cValue
    {
        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        public new static cvString Create(string _path, string _name=null, bool _be_exist=true)
        {
            cvString obj = new cvString();
            if (!obj.Init(null, _path, _name, _be_exist)) { return null; }
            return obj;
        }

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="_cres">Cres</param>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        public new static cvString Create(Cres _cres, string _path, string _name=null, bool _be_exist=true)
        {
            cvString obj = new cvString();
            if (!obj.Init(_cres, _path, _name, _be_exist)) { return null; }
            return obj;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="_cres">Cres</param>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        private new bool Init(Cres _cres, string _path, string _name, bool _be_exist)
        {
            // Strings need no format state, so only the base checks apply.
            if (!base.Init(_cres, _path, _name, _be_exist)) { return false; }

            return true;
        }

        /// <summary>
        /// 値を返す
        /// </summary>
        protected override dynamic GetVal()
        {
            // A missing value comes back as whatever Cres returns for a string, which may be null.
            return i_cres.Get<string>(path_full, be_exist);
        }

        /// <summary>
        /// 値を設定
        /// </summary>
        /// <param name="_value">値</param>
        protected override void SetVal(dynamic _val)
        {
            i_cres.Set<string>(path_full, _val);
        }

        /// <summary>
        /// 文字列を返す
        /// </summary>
        protected override string GetStr()
        {
            // A missing or null string gives null. Unlike the other types, no format applies.
            return GetVal();
        }
    }
}
