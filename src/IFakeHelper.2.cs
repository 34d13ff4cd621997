using System;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 假数据专属扩展
    /// </summary>
    
    public interface IFakeHelper
    {
        /// <summary>
        /// 名字
        /// </summary>
        /// <returns></returns>
        string UserName();

        /// <summary>
        /// 邮箱
        /// </summary>
        /// <returns></returns>
        string Email();

        /// <summary>
        /// 密码
        /// </summary>
        /// <returns></returns>
        string Password();

        /// <summary>
        /// 姓名
        /// </summary>
        /// <returns></returns>
        string FullName();

        /// <summary>
        /// 电话号码
        /// </summary>
        /// <returns></returns>
        string PhoneNumber();


        /// <summary>
        /// 最近的日期
        /// </summary>
        /// <returns></returns>
        DateTime? DateRecent();

        /// <summary>
        /// 英文词语
        /// </summary>
        /// <returns></returns>
        string WordEN();
        /// <summary>
        /// 中文词语
        /// </summary>
        /// <returns></returns>
        string WordCN();

        /// <summary>
        /// 生成 min - max金额
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        int? Number(int min = 101, int max = 8001);

        /// <summary>
        /// 语句
        /// </summary>
        /// <returns></returns>
        string Sentence();

    }
}
