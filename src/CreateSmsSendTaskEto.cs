using System;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 创建短信发送任务的事件传输对象(ETO)
    /// </summary>
    [Serializable]
    public class CreateSmsSendTaskEto
    {
        /// <summary>
        /// 手机号列表 (JSON字符串)
        /// </summary>
        [Required]
        public string PhoneNumbers { get; set; }

        /// <summary>
        /// 短信内容 (与 TemplateId 二选一)
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 短信模板ID (与 Content 二选一)
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// 任务下发时间
        /// </summary>
        public DateTime? ScheduledTime { get; set; }

        /// <summary>
        /// 任务优先级
        /// </summary>
        public int? Priority { get; set; }

        /// <summary>
        /// 前端透传的标签
        /// </summary>
        public string Tags { get; set; }

        /// <summary>
        /// 批次ID
        /// </summary>
        public string BatchId { get; set; }

        /// <summary>
        /// 时间&并发数限制
        /// </summary>
        public bool IsUnlimited { get; set; }

        /// <summary>
        /// 回调URL地址
        /// </summary>
        public string CallbackUrl { get; set; }

        /// <summary>
        /// 请求来源(调用服务名)
        /// </summary>
        public string SourceService { get; set; }

        /// <summary>
        /// 最大重试次数
        /// </summary>
        public int MaxRetryCount { get; set; } = 3;
    }
}
