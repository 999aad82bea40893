using XLua;

namespace Sc
{
    //---------------------------------------------
    /// <summary>
    /// Value
    /// </summary>
    public class cvInt : cValue
    {
        //! 表示形式
        private string i_format;

        //! ------------------------------------

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        public new static cvInt Create(string _path, string _name=null, bool _be_exist=true)
        {
            cvInt obj = new cvInt();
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
        public new static cvInt Create(Cres _cres, string _path, string _name=null, bool _be_exist=true)
        {
            cvInt obj = new cvInt();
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
            if (!base.Init(_cres, _path, _name, _be_exist)) { return false; }

            // "G" prints the shortest form with no padding or grouping, for example 42 as "42".
            // SetFormat can change this.
            i_format = "G";

            return true;
        }

        /// <summary>
        /// 値を返す
        /// </summary>
        protected override dynamic GetVal()
        {
            // Returns the int as dynamic, so GetStr's ToString(i_format) binds at run time.
            return i_cres.Get<int>(path_full, be_exist);
        }

        /// <summary>
        /// 値を設定
        /// </summary>
        /// <param name="_value">値</param>
        protected override void SetVal(dynamic _val)
        {
            i_cres.Set<int>(path_full, _val);
        }

        /// <summary>
        /// 文字列を返す
        /// </summary>
        protected override string GetStr()
        {
            // A bad format set through SetFormat throws here, under the shared lock.
            return GetVal().ToString(i_format);
        }

        /// <summary>
        /// フォーマットを指定
        /// </summary>
        /// <param name="_value">値</param>
        protected override bool SetFormat(string _value)
        {
            // Stored as given with no check, so a wrong format shows up only when str is read.
            i_format = _value;
            return true;
        }

    }
}
