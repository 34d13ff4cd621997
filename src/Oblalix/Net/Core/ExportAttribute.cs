using System;

namespace Oblalix.Net.Core
{
    /// <summary>
    /// 标记可导出的属性（仅作标记，不参与导出逻辑）
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ExportAttribute : Attribute
    {
    }
}
