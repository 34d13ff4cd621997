/*
 * Hosts the ABP application from which the other test files resolve their services. TestApp.Create
 * builds and initializes a TestModule application, and Get resolves a required service from it.
 * Book with its DTOs, AutoMapper profile and three app services forms a small application domain
 * that the CRUD base classes run against. The Refused flags let a test make policy checks throw.
 */
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Oblalix.Web.Foundation;
using Volo.Abp;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Oblalix.Web.Foundation.Tests;

/// <summary>
/// What an application supplies around CommonModule: its entity, DTOs, AutoMapper profile, a
/// repository and an IHttpContextAccessor.
/// </summary>
[DependsOn(typeof(CommonModule), typeof(AbpDddApplicationModule), typeof(AbpAutoMapperModule))]
public class TestModule : AbpModule
{
    /// <summary>
    /// The repository is a singleton, so every service in one application sees the same books,
    /// while each new TestApp starts empty. AddMaps scans this assembly, which picks up
    /// BookProfile.
    /// </summary>
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddHttpContextAccessor();
        context.Services.AddSingleton<IRepository<Book, Guid>, InMemoryRepository<Book, Guid>>();
        Configure<AbpAutoMapperOptions>(options => options.AddMaps<TestModule>());
        Configure<UniqueIdOptions>(options => options.WorkerId = 5);
    }
}

public static class TestApp
{
    /// <summary>
    /// Creates and initializes an application of <see cref="TestModule"/>; the caller disposes it.
    /// </summary>
    public static IAbpApplicationWithInternalServiceProvider Create(Action<IServiceCollection> configure = null)
    {
        // Set before the application is built so that ABP sees it at startup. Environment
        // variables are process-wide, which is why tests in this assembly run one at a time.
        Environment.SetEnvironmentVariable("Abp__Telemetry__IsEnabled", "false");
        // configure runs against the service collection before initialization, so a test can add
        // or replace services.
        var app = AbpApplicationFactory.Create<TestModule>(options => configure?.Invoke(options.Services));
        app.Initialize();
        return app;
    }

    /// <summary>
    /// GetRequiredService throws when nothing is registered, so a missing registration fails at
    /// once.
    /// </summary>
    public static T Get<T>(this IAbpApplicationWithInternalServiceProvider app) =>
        app.ServiceProvider.GetRequiredService<T>();
}

/// <summary>
/// An entity with one property of each kind the CRUD tests use; the Guid constructor passes the id
/// to the base entity.
/// </summary>
public class Book : MyFullAuditedEntity<Guid>
{
    public Book()
    {
    }

    public Book(Guid id) : base(id)
    {
    }

    public string Name { get; set; }

    public int Price { get; set; }

    public bool Active { get; set; }

    public string UniqueId { get; set; }
}

/// <summary>
/// When books are exported, the Display names become the column headers 书名, 价格 and 在售; UniqueId has
/// no Display name.
/// </summary>
public class BookDto : MyFullAuditedDto<Guid>
{
    [Display(Name = "书名")]
    public string Name { get; set; }

    [Display(Name = "价格")]
    public int Price { get; set; }

    [Display(Name = "在售")]
    public bool Active { get; set; }

    public string UniqueId { get; set; }
}

/// <summary>
/// Create input that lets the caller supply its own Id.
/// </summary>
public class BookCreateDto : ICanSetIdDto, IStandardDto
{
    public Guid? Id { get; set; }

    public string Name { get; set; }

    public int Price { get; set; }

    public bool Active { get; set; }

    public string UniqueId { get; set; }
}

public class BookProfile : Profile
{
    public BookProfile()
    {
        // Maps the entity and its DTO both ways, the create input onto the entity, and the DTO
        // onto the create input.
        CreateMap<Book, BookDto>().ReverseMap();
        CreateMap<BookCreateDto, Book>();
        CreateMap<BookDto, BookCreateDto>();
    }
}

/// <summary>The seven-argument CRUD base as an application derives it.</summary>
public class BookAppService : OneAppService<Book, BookDto, BookDto, Guid, KeywordLookupInput, BookCreateDto, BookDto>
{
    public BookAppService(IRepository<Book, Guid> repository) : base(repository)
    {
    }

    /// <summary>Books priced at zero are deleted softly.</summary>
    protected override Task<bool> ShouldHardDeleteAsync(Book entity) => Task.FromResult(entity.Price > 0);

    /// <summary>
    /// Exposes the protected TryTransactionAsync so a test can run its own work inside it.
    /// </summary>
    public Task RunInTransactionAsync(Func<Task> action) => TryTransactionAsync(action);

    /// <summary>Set by a test to refuse listing and creating, as for a caller without those permissions.</summary>
    public bool Refused { get; set; }

    /// <summary>
    /// Throws UnauthorizedAccessException while Refused is set, and otherwise completes; the same
    /// holds for the create check below.
    /// </summary>
    protected override Task CheckGetListPolicyAsync() => Refused ? throw new UnauthorizedAccessException() : Task.CompletedTask;

    protected override Task CheckCreatePolicyAsync() => Refused ? throw new UnauthorizedAccessException() : Task.CompletedTask;
}

/// <summary>The five-argument CRUD base.</summary>
public class BookQuickAppService : OneAppService<Book, BookDto, Guid, KeywordLookup, BookDto>
{
    /// <summary>
    /// Uses the five-argument base with no overrides, so its default behaviour is what gets tested.
    /// </summary>
    public BookQuickAppService(IRepository<Book, Guid> repository) : base(repository)
    {
    }
}

public class BookPureAppService : PureAppService<Book, BookDto, Guid>
{
    public BookPureAppService(IRepository<Book, Guid> repository) : base(repository)
    {
    }

    /// <summary>Set by a test to refuse creating.</summary>
    public bool Refused { get; set; }

    /// <summary>
    /// Throws UnauthorizedAccessException while Refused is set, and otherwise completes.
    /// </summary>
    protected override Task CheckCreatePolicyAsync() => Refused ? throw new UnauthorizedAccessException() : Task.CompletedTask;
}
