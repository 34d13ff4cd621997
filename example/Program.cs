using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.DependencyInjection;
using Oblalix.Web.Foundation;
using Volo.Abp;
using Volo.Abp.Modularity;

// The host's part: an ABP application whose module depends on CommonModule.
Environment.SetEnvironmentVariable("Abp__Telemetry__IsEnabled", "false");
var output = Path.GetFullPath(args.Length > 0 ? args[0] : "example.xlsx");

using var app = await AbpApplicationFactory.CreateAsync<ExampleModule>();
await app.InitializeAsync();

var helper = app.ServiceProvider.GetRequiredService<IAppHelper>();
var assistant = app.ServiceProvider.GetRequiredService<IAppAssistant>();

var people = new List<Person>();
for (var i = 0; i < 3; i++)
{
    var idCode = await helper.CreateIdCodeAsync();
    var (birthDate, _) = await assistant.GetDateOfBirthByIdCodeAsync(idCode);
    people.Add(new Person
    {
        Id = await helper.CreateUniqueIdAsync(),
        IdCode = idCode,
        BirthDate = birthDate.Value.ToString("yyyy-MM-dd"),
        Age = assistant.GetAgeByBirthDate(DateOnly.FromDateTime(birthDate.Value))
    });
    Console.WriteLine($"id {people[i].Id}  identity code {idCode}  born {people[i].BirthDate}  age {people[i].Age}");
}

await File.WriteAllBytesAsync(output, await assistant.ListToExcelByte(people, bigTitle: "人员名单"));
Console.WriteLine($"Excel: {output} ({people.Count} rows)");

await app.ShutdownAsync();

[DependsOn(typeof(CommonModule))]
public class ExampleModule : AbpModule
{
}

public class Person
{
    [Display(Name = "编号")]
    public string Id { get; set; }

    [Display(Name = "身份证号")]
    public string IdCode { get; set; }

    [Display(Name = "出生日期")]
    public string BirthDate { get; set; }

    [Display(Name = "年龄")]
    public int Age { get; set; }
}
