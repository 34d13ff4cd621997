// Stand-in for the ABP package Volo.Abp.Validation, which is not served here: validates with DataAnnotations and IValidatableObject.
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Volo.Abp.Validation;

/// <summary>
/// Checks the validation attributes of every public property, then IValidatableObject.Validate,
/// and throws one <see cref="AbpValidationException"/> listing all failures.
/// </summary>
public class ObjectValidator : IObjectValidator
{
    public Task ValidateAsync(object validatingObject)
    {
        if (validatingObject == null)
        {
            throw new ArgumentNullException(nameof(validatingObject));
        }

        var errors = new List<ValidationResult>();
        foreach (var property in validatingObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!property.CanRead || property.GetIndexParameters().Length > 0
                || !property.IsDefined(typeof(ValidationAttribute), true))
            {
                continue;
            }

            var context = new ValidationContext(validatingObject) { MemberName = property.Name };
            Validator.TryValidateProperty(property.GetValue(validatingObject), context, errors);
        }

        // Unlike Validator.TryValidateObject, this runs even when an attribute failed.
        if (validatingObject is IValidatableObject validatable)
        {
            errors.AddRange(validatable.Validate(new ValidationContext(validatingObject))
                .Where(x => x != ValidationResult.Success));
        }

        if (errors.Count > 0)
        {
            throw new AbpValidationException(
                "The object is not valid: " + string.Join("; ", errors.Select(x => x.ErrorMessage)),
                errors);
        }

        return Task.CompletedTask;
    }
}
