// Stand-in for the ABP package Volo.Abp.Validation, which is not served here: the exception that lists validation failures.
using System.ComponentModel.DataAnnotations;

namespace Volo.Abp.Validation;

public class AbpValidationException : AbpException
{
    public AbpValidationException(string message, IList<ValidationResult> validationErrors)
        : base(message)
    {
        ValidationErrors = validationErrors ?? new List<ValidationResult>();
    }

    public IList<ValidationResult> ValidationErrors { get; }
}
