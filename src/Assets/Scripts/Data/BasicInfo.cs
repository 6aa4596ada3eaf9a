using System.Collections;

namespace HeadMaster.Data
{
    /// <summary>
    /// 基础信息抽象类
    /// </summary>
    public abstract class BasicInfo
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public abstract void Init();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="table">表格数据</param>
        public abstract void Init(Hashtable table);


        /// <summary>
        /// 打包数据
        /// </summary>
        /// <returns>打包数据</returns>
        public abstract Hashtable Pack();
    }
}
