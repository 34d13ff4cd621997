/*
 * These tests check the helpers registered in the test app. They cover unique ids that increase
 * and carry a worker id, generated Chinese identity codes and the birth date and age read back
 * from them, newline replacement after HTML encoding, fake data and its empty mode, and turning a
 * filter dictionary into a Dynamic LINQ predicate string. Each test creates and disposes its own
 * TestApp, and one test builds a second app with FakeHelperOptions.IsEmpty set.
 */
using System.Linq.Dynamic.Core;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;

namespace Oblalix.Web.Foundation.Tests;

public class AppHelperTests
{
    /// <summary>
    /// These are the per-position weights of the 17 leading digits in the check-digit sum of an
    /// 18-digit identity code, paired with the remainder table "10X98765432" below.
    /// </summary>
    private static readonly int[] Weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };

    [Fact]
    public async Task Unique_ids_increase_and_carry_the_configured_worker_id()
    {
        using var app = TestApp.Create();
        // The ids come from two different services, and the second one must still be larger than
        // the first.
        var first = long.Parse(await app.Get<IUniqueIdHelper>().CreateUniqueIdAsync());
        var second = long.Parse(await app.Get<IAppHelper>().CreateUniqueIdAsync());

        Assert.True(second > first);
        // TestModule sets WorkerId 5; it sits above the 12 sequence bits.
        Assert.Equal(5, (second >> 12) & 0x3FF);
    }

    [Fact]
    public async Task Identity_codes_are_valid_and_give_back_birth_date_and_age()
    {
        using var app = TestApp.Create();
        var assistant = app.Get<IAppAssistant>();
        // The generated codes vary, so twenty of them are checked and every one must pass all the
        // checks.
        foreach (var _ in Enumerable.Range(0, 20))
        {
            var code = await app.Get<IAppHelper>().CreateIdCodeAsync();

            Assert.Matches(@"^\d{17}[\dX]$", code);
            // The weighted sum modulo 11 indexes the check character: a remainder of 0 gives '1',
            // 2 gives 'X', and 10 gives '2'.
            var sum = code.Take(17).Select((c, i) => (c - '0') * Weights[i]).Sum();
            Assert.Equal("10X98765432"[sum % 11], code[17]);

            var (birthDate, error) = await assistant.GetDateOfBirthByIdCodeAsync(code);
            Assert.Null(error);
            // Characters 7 to 14 of an 18-digit code hold the birth date as yyyyMMdd.
            Assert.Equal(code.Substring(6, 8), birthDate.Value.ToString("yyyyMMdd"));
            // Generated codes must give ages from 17 to 60 inclusive.
            Assert.InRange(assistant.GetAgeByBirthDate(DateOnly.FromDateTime(birthDate.Value)), 17, 60);
        }
    }

    [Fact]
    public async Task Identity_code_forms_and_birthday_boundaries()
    {
        using var app = TestApp.Create();
        var assistant = app.Get<IAppAssistant>();

        // A 15-digit code carries a two-digit year, so 850709 must be read as 9 July 1985.
        Assert.Equal(new DateTime(1985, 7, 9), (await assistant.GetDateOfBirthByIdCodeAsync("110101850709123")).Item1);
        // A lowercase x check character is accepted, and 2000-02-29 is a real leap day.
        Assert.Equal(new DateTime(2000, 2, 29), (await assistant.GetDateOfBirthByIdCodeAsync("11010120000229123x")).Item1);
        // An impossible date gives a null date together with a message, rather than an exception.
        var (invalidDate, dateError) = await assistant.GetDateOfBirthByIdCodeAsync("110101199902301234");
        Assert.Null(invalidDate);
        Assert.False(string.IsNullOrWhiteSpace(dateError));
        // A 14-digit code gives no date, while blank input throws UserFriendlyException.
        Assert.Null((await assistant.GetDateOfBirthByIdCodeAsync("11010119990101")).Item1);
        await Assert.ThrowsAsync<UserFriendlyException>(() => assistant.GetDateOfBirthByIdCodeAsync(" "));

        var today = DateOnly.FromDateTime(DateTime.Today);
        Assert.Equal(30, assistant.GetAgeByBirthDate(today.AddYears(-30)));
        // A birth date one day short of thirty years ago gives 29, so the age goes up on the
        // birthday itself.
        Assert.Equal(29, assistant.GetAgeByBirthDate(today.AddYears(-30).AddDays(1)));
    }

    [Fact]
    public void Newlines_are_replaced_after_html_encoding_and_caller_name_is_returned()
    {
        using var app = TestApp.Create();
        var helper = app.Get<IAppHelper>();

        // The angle brackets are encoded before the newlines are swapped, so the inserted <br/>
        // stays intact. The sequences \r\n, \n and \r each count as one newline.
        Assert.Equal("a &lt;b&gt;<br/>c<br/>d<br/>e", helper.ReplaceEnvironmentNewline("a <b>\r\nc\nd\re", "<br/>"));
        Assert.Equal(nameof(Newlines_are_replaced_after_html_encoding_and_caller_name_is_returned), helper.GetValue());
    }

    [Fact]
    public void Fake_values_and_empty_values_when_configured()
    {
        using var app = TestApp.Create();
        var fake = app.Get<IFakeHelper>();
        Assert.Matches(@"^185\d{8}$", fake.PhoneNumber());
        Assert.Matches(@"^168\d{4}1985@139\.com$", fake.Email());
        // The upper bound is exclusive, so Number(10, 20) gives values from 10 to 19.
        Assert.InRange(fake.Number(10, 20).Value, 10, 19);
        // When the minimum is above the maximum, the minimum of 50 comes back as it is.
        Assert.Equal(50, fake.Number(50, 10));
        Assert.InRange(fake.DateRecent().Value, DateTime.Now.AddDays(-31), DateTime.Now);
        Assert.Equal(2, fake.FullName().Length);
        Assert.InRange(fake.Sentence().Split(' ').Length, 5, 10);

        using var emptyApp = TestApp.Create(services => services.Configure<FakeHelperOptions>(o => o.IsEmpty = true));
        var empty = emptyApp.Get<IFakeHelper>();
        // With IsEmpty set, every text generator returns an empty string and the nullable
        // generators return null.
        Assert.Equal("", empty.UserName() + empty.Email() + empty.Password() + empty.FullName()
                         + empty.PhoneNumber() + empty.WordEN() + empty.WordCN() + empty.Sentence());
        Assert.Null(empty.DateRecent());
        Assert.Null(empty.Number());
    }

    [Fact]
    public async Task Dictionary_filter_becomes_a_dynamic_linq_predicate()
    {
        using var app = TestApp.Create();
        var filter = app.Get<ILookupFilterHelper>();
        // Text values are trimmed, have their quotes escaped and become Contains calls, while
        // other values become Equals calls. Blank text and null values are dropped, and the
        // remaining terms are joined with " and ".
        var predicate = await filter.AndFilterToPredicate(new Dictionary<string, object>
        {
            ["Name"] = " a\"b ",
            ["Price"] = 5,
            ["Active"] = true,
            ["Blank"] = " ",
            ["Missing"] = null
        });

        Assert.Equal("Name.Contains(\"a\\\"b\") and Price.Equals(5) and Active.Equals(true)", predicate);
        var books = new[]
        {
            new Book { Name = "xa\"by", Price = 5, Active = true },
            new Book { Name = "xa\"by", Price = 6, Active = true }
        };
        // Only the first book passes Price.Equals(5), which also shows that the escaped quote
        // parses as part of the string.
        Assert.Single(books.AsQueryable().Where(predicate));
        // An empty dictionary gives an empty string, not null.
        Assert.Equal("", await filter.AndFilterToPredicate(new Dictionary<string, object>()));
    }

    [Fact]
    public async Task Filter_keys_must_be_member_paths()
    {
        using var app = TestApp.Create();
        var filter = app.Get<ILookupFilterHelper>();

        Assert.Equal("Author.Last_Name.Contains(\"x\")",
            await filter.AndFilterToPredicate(new Dictionary<string, object> { ["Author.Last_Name"] = "x" }));
        // A key that contains operators or parentheses, starts with a digit, has an empty segment,
        // or starts with a dot is refused. This means a key can only name a member path, and
        // dotted names with underscores pass.
        foreach (var key in new[] { "Name) || (true", "1Name", "a..b", ".a" })
        {
            await Assert.ThrowsAsync<ArgumentException>(() =>
                filter.AndFilterToPredicate(new Dictionary<string, object> { [key] = "x" }));
        }
    }
}
