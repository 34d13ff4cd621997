/*
 * Source-generated Warning-level logging methods for circuit-breaker events; [LoggerMessage] on
 * the partial methods makes the generator emit their bodies.
 */
using System.Net.Http;
using Microsoft.Extensions.Logging;

namespace Oblalix.Web.Foundation.Resilience;

/// <summary>
/// 弹性管道熔断日志的 [LoggerMessage] 定义（Warning 级）。
/// </summary>
internal static partial class OblalixResilienceLog
{
    public const string CategoryName = "Oblalix.Web.Foundation.Resilience";

    /// <summary>
    /// Event ids 4501 and 4502 tell opening from closing; placeholders bind to parameters by name,
    /// case-insensitively, so Downstream maps to downstream.
    /// </summary>
    [LoggerMessage(EventId = 4501, Level = LogLevel.Warning, Message = "熔断器打开：下游={Downstream}，触发原因={Outcome}，熔断时长={BreakSeconds}s，人工触发={IsManual}")]
    public static partial void CircuitOpened(ILogger logger, string downstream, string outcome, double breakSeconds, bool isManual);

    [LoggerMessage(EventId = 4502, Level = LogLevel.Warning, Message = "熔断器恢复：下游={Downstream}，人工恢复={IsManual}，末次结果={Outcome}")]
    public static partial void CircuitClosed(ILogger logger, string downstream, bool isManual, string outcome);
}
