using System;

namespace Oblalix.Net.Core
{
    /// <summary>
    /// 标记加密存储的字符串属性，读取时由 AppAssistant.DecryptObject 解密
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class EncryptionAttribute : Attribute
    {
    }
}
