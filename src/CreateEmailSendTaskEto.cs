/*
 * A serializable event transfer object that describes one email send task: its recipients,
 * content, template, attachments, scheduling, retry and grouping settings. Address and tag lists
 * are single strings that hold several values.
 */
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
/// Only ToAddresses is marked Required for data-annotation validation. MaxRetryCount starts at 3,
/// Priority and ScheduledTime start as null, and every other member is left unset unless the sender
/// fills it.
/// </summary>
[Serializable]
public class CreateEmailSendTaskEto
{
    /// <summary>收件人地址，多个使用逗号或分号分隔</summary>
    [Required]
    public string ToAddresses { get; set; }

    /// <summary>抄送地址，多个使用逗号或分号分隔</summary>
    public string CcAddresses { get; set; }

    /// <summary>密送地址，多个使用逗号或分号分隔</summary>
    public string BccAddresses { get; set; }

    /// <summary>邮件主题</summary>
    public string Subject { get; set; }

    /// <summary>邮件正文</summary>
    public string Body { get; set; }

    /// <summary>是否为HTML格式</summary>
    public bool IsHtmlBody { get; set; }

    /// <summary>邮件模板ID</summary>
    public string TemplateId { get; set; }

    /// <summary>附件信息(JSON格式)，包含文件名、文件路径等信息</summary>
    public string AttachmentsJson { get; set; }

    /// <summary>定时发送时间</summary>
    public DateTime? ScheduledTime { get; set; }

    /// <summary>发送优先级(1-5，数字越小优先级越高)</summary>
    public int? Priority { get; set; }

    /// <summary>最大重试次数</summary>
    public int MaxRetryCount { get; set; } = 3;

    /// <summary>业务标签，用于分类和标记邮件(多个标签使用逗号或分号分隔)</summary>
    public string Tags { get; set; }

    /// <summary>批次ID，用于将多个任务组合成一批次</summary>
    public string BatchId { get; set; }

    /// <summary>是否无上限队列</summary>
    public bool IsUnlimited { get; set; }

    /// <summary>发送完成回调URL</summary>
    public string CallbackUrl { get; set; }

    /// <summary>来源命名空间/服务</summary>
    public string SourceService { get; set; }
}
