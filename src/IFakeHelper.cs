using System;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 假数据接口
/// </summary>
public interface IFakeHelper
{
    /// <summary>
    /// 假数据-用户名
    /// </summary>
    /// <returns></returns>
    string UserName();

    /// <summary>
    /// 假邮箱
    /// </summary>
    /// <returns></returns>
    string Email();

    /// <summary>
    /// 假密码
    /// </summary>
    /// <returns></returns>
    string Password();

    /// <summary>
    /// 假数据-真名
    /// </summary>
    /// <returns></returns>
    string FullName();

    /// <summary>
    /// 手机号
    /// </summary>
    /// <returns></returns>
    string PhoneNumber();

    /// <summary>
    /// 近期日期
    /// </summary>
    /// <returns></returns>
    DateTime? DateRecent();

    /// <summary>
    /// 随机英文单词
    /// </summary>
    /// <returns></returns>
    string WordEN();

    /// <summary>
    /// 随机中文一个字
    /// </summary>
    /// <returns></returns>
    string WordCN();

    /// <summary>
    /// 随机数
    /// </summary>
    /// <returns></returns>
    int? Number(int min = 101, int max = 8001);

    /// <summary>
    /// 随机英文句子（句号结尾）
    /// </summary>
    /// <returns></returns>
    string Sentence();
}
