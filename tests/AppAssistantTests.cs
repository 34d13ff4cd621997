/*
 * These tests check the app assistant service resolved from a test app. They cover reading the
 * current user from a principal swapped in through ICurrentPrincipalAccessor, turning validation
 * failures into one message, converting Chinese and numeric date texts to formatted dates, and
 * decrypting properties marked [Encryption]. Each test builds its own TestApp and disposes it, so
 * no state passes between tests. Person supplies inputs that fail either its attributes or its
 * IValidatableObject check depending on its values, and Account pairs one marked string with one
 * unmarked string.
 */
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using Oblalix.Net.Core;
using Volo.Abp;
using Volo.Abp.Security.Claims;
using Volo.Abp.Security.Encryption;

namespace Oblalix.Web.Foundation.Tests;

public class AppAssistantTests
{
    /// <summary>
    /// An Age of 200 breaks the Range attribute and a null Name breaks the Required one, while an
    /// Age of 99 passes both attributes and is reported only by Validate.
    /// </summary>
    private class Person : IValidatableObject
    {
        [Required(ErrorMessage = "姓名必填")]
        public string Name { get; set; }

        [Range(0, 150, ErrorMessage = "年龄无效")]
        public int Age { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (Age == 99)
            {
                yield return new ValidationResult("年龄不能为99");
            }
        }
    }

    private class Account
    {
        /// <summary>
        /// Only this marked property is expected to be decrypted, and Note must stay as it was
        /// stored.
        /// </summary>
        [Encryption]
        public string Password { get; set; }

        public string Note { get; set; }
    }

    [Fact]
    public void Current_user_is_read_from_the_signed_in_principal()
    {
        using var app = TestApp.Create();
        var userId = Guid.NewGuid();
        var tenantId = Guid.NewGuid();
        var principal = new ClaimsPrincipal(new ClaimsIdentity(new[]
        {
            new Claim(AbpClaimTypes.UserId, userId.ToString()),
            new Claim(AbpClaimTypes.TenantId, tenantId.ToString()),
            new Claim(AbpClaimTypes.UserName, "zhang"),
            new Claim(AbpClaimTypes.Name, "张三"),
            new Claim(AbpClaimTypes.PhoneNumber, "18500000000"),
            new Claim(AbpClaimTypes.Email, "z@example.com"),
            new Claim("app_role_id", "teacher")
        }, "test"));

        // The principal stays swapped in only until the returned handle is disposed, so every read
        // of the current user has to happen inside this block.
        using (app.Get<ICurrentPrincipalAccessor>().Change(principal))
        {
            var assistant = app.Get<IAppAssistant>();
            var info = assistant.GetCurrentUserInfo();

            Assert.Equal(userId, info.UserId);
            Assert.Equal(tenantId, info.TenantId);
            // The app_role_id claim is expected to come back as AppRoleType, next to the standard
            // ABP claims.
            Assert.Equal(("zhang", "张三", "18500000000", "z@example.com", "teacher"),
                (info.UserName, info.FullName, info.PhoneNumber, info.Email, info.AppRoleType));
            Assert.Equal(userId, assistant.GetCurrentUserId());
            Assert.Equal("teacher", assistant.GetCurrentAppRole());
            Assert.Equal("张三", assistant.GetCurrentFullName());
        }

        // Once the block has ended no principal is set, so asking for the user id must throw.
        Assert.ThrowsAny<Exception>(() => app.Get<IAppAssistant>().GetCurrentUserId());
    }

    [Fact]
    public async Task Validation_messages_from_data_annotations_or_the_object_validator()
    {
        using var app = TestApp.Create();
        var assistant = app.Get<IAppAssistant>();

        // Both attribute messages are expected in declared property order, joined by ';' with no
        // trailing separator, and a valid object gives null.
        Assert.Equal("姓名必填;年龄无效", await assistant.ValidateObjectAsync(new Person { Age = 200 }));
        Assert.Null(await assistant.ValidateObjectAsync(new Person { Name = "a", Age = 20 }));

        // With isObjectValidator set, the message from IValidatableObject.Validate is returned for
        // an Age of 99.
        var viaValidator = await assistant.ValidateObjectAsync(new Person { Name = "a", Age = 99 }, isObjectValidator: true);
        Assert.Equal("年龄不能为99", viaValidator);
        Assert.Null(await assistant.ValidateObjectAsync(new Person { Name = "a", Age = 20 }, isObjectValidator: true));
    }

    [Fact]
    public void Chinese_and_common_date_texts_become_formatted_dates()
    {
        using var app = TestApp.Create();
        var assistant = app.Get<IAppAssistant>();

        // Both 〇 and 零 are read as the zero digit of the year, and numerals such as 十五 and 三十一 are
        // read as tens plus units. Arabic digits may be mixed in.
        Assert.Equal("2024-03-15", assistant.ConvertChineseDate("二〇二四年三月十五日"));
        Assert.Equal("2024-12-03", assistant.ConvertChineseDate("二零二四年十二月三日"));
        Assert.Equal("2024-10-31", assistant.ConvertChineseDate("2024年10月三十一日"));
        Assert.Equal("2024-03-05", assistant.ConvertStandardDate("2024-3-5"));
        // The second argument is the output format, and "yyyy-MM-dd" is used when it is left out.
        // The input may use '-', '.', the Chinese year, month and day marks, or eight plain
        // digits.
        Assert.Equal("2024/03/05", assistant.ConvertStandardDate("2024.3.5", "yyyy/MM/dd"));
        Assert.Equal("20240305", assistant.ConvertStandardDate("2024年3月5日", "yyyyMMdd"));
        Assert.Equal("2024-03-05", assistant.ConvertStandardDate("20240305"));
    }

    [Fact]
    public void Date_texts_that_are_no_date_are_refused()
    {
        using var app = TestApp.Create();
        var assistant = app.Get<IAppAssistant>();

        // A nonexistent 30 February, a word that is no date, and an empty string must each throw
        // ArgumentException.
        foreach (var text in new[] { "二〇二四年二月三十日", "明天", "" })
        {
            Assert.Throws<ArgumentException>(() => assistant.ConvertChineseDate(text));
        }
        // Mixed separators, 29 February in the non-leap year 2023, month 13 and letters must each
        // throw.
        foreach (var text in new[] { "2024-3/5", "2023-02-29", "20241301", "abc" })
        {
            Assert.Throws<ArgumentException>(() => assistant.ConvertStandardDate(text));
        }
    }

    [Fact]
    public void Encrypted_properties_are_decrypted_in_one_object_and_in_a_list()
    {
        using var app = TestApp.Create();
        var encryption = app.Get<IStringEncryptionService>();
        var assistant = app.Get<IAppAssistant>();

        var one = assistant.DecryptObject(new Account { Password = encryption.Encrypt("p1"), Note = encryption.Encrypt("n") });
        Assert.Equal("p1", one.Password);
        // Note was encrypted but carries no [Encryption] mark, so it must come back still
        // encrypted.
        Assert.NotEqual("n", one.Note);

        var list = assistant.DecryptObject(new List<Account>
        {
            new() { Password = encryption.Encrypt("p2") },
            null,
            new() { Password = "never-encrypted" },
            new() { Password = " " }
        });
        // Null items stay null, and a value that is not cipher text or is blank comes back
        // unchanged instead of causing an error.
        Assert.Equal(new[] { "p2", null, "never-encrypted", " " }, list.Select(a => a?.Password));
        // A null list gives an empty list, not null.
        Assert.Empty(assistant.DecryptObject((List<Account>)null));
    }
}
