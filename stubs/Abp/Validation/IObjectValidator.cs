// Stand-in for the ABP package Volo.Abp.Validation, which is not served here: validates an object.
namespace Volo.Abp.Validation;

public interface IObjectValidator
{
    /// <summary>
    /// Throws <see cref="AbpValidationException"/> when the object is not valid.
    /// </summary>
    Task ValidateAsync(object validatingObject);
}
