/*
 * Checks the property-copy and mapping extensions with small private classes, then the AutoMapper
 * ignore helpers. The first two tests copy a Source into a Target whose members differ in name
 * case, nullability and type, with one excluded member, one read-only member and one string that
 * can't be converted. They then project a DTO into a derived unity type, with or without an id
 * override. The last test builds AutoMapper configurations that pass validation only because of
 * the ignore helpers, and maps an input onto an existing entity to show which members survive.
 */
using AutoMapper;

namespace Oblalix.Web.Foundation.Tests;

public class MappingTests
{
    private class Source
    {
        public string NAME { get; set; }
        public int? Count { get; set; }
        public string Price { get; set; }
        public string Code { get; set; }
        public string Secret { get; set; }
        public int Fixed { get; set; }
    }

    private class Target
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public int Price { get; set; }
        public int Code { get; set; } = 7;
        public string Secret { get; set; } = "keep";
        public int Fixed => 3;
    }

    public class ItemDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class ItemUnity : ItemDto
    {
        public string Extra { get; set; }
    }

    public class HidingUnity : ItemDto
    {
        public new Guid Id { get; set; }
    }

    [Fact]
    public void Copy_properties_map_and_project_to_unity_dto()
    {
        var source = new Source { NAME = "a", Count = 5, Price = "12", Code = "x", Secret = "s", Fixed = 9 };
        var target = new Target();
        // The exclusion "SECRET" matches Secret despite the case difference, so Secret keeps
        // "keep". NAME reaches Name by the same case-insensitive match. "12" converts to 12, but
        // "x" can't become an int, so Code keeps 7. Fixed has no setter and stays 3.
        source.CopyPropertiesTo(target, ["SECRET"]);
        Assert.Equal(("a", 5, 12, 7, "keep", 3), (target.Name, target.Count, target.Price, target.Code, target.Secret, target.Fixed));

        // A null source gives a null result rather than an exception.
        Assert.Null(((Source)null).ToMapped<Source, Target>());
        Assert.Equal(12, source.ToMapped<Source, Target>(["secret"]).Price);

        var id = Guid.NewGuid();
        var dto = new ItemUnity { Id = Guid.NewGuid(), Name = "n", Extra = "e" };
        // Only members of the source type argument ItemDto are carried over, so Extra stays null
        // although the runtime object has "e". The passed id replaces the DTO's own Id.
        var unity = ((ItemDto)dto).ToUnityDto<ItemDto, ItemUnity>(id);
        Assert.Equal((id, "n", null), (unity.Id, unity.Name, unity.Extra));
        // Without an id argument, the source's own Id is kept.
        Assert.Equal(dto.Id, dto.ToUnityDto<ItemDto, ItemUnity>().Id);
    }

    [Fact]
    public void Null_values_in_copy_and_unity_dto_with_hidden_id()
    {
        var target = new Target { Count = 4, Price = 8 };
        new Source().CopyPropertiesTo(target);
        // A null int? writes the default; a null string that needs conversion is skipped.
        Assert.Equal((null, 0, 8), (target.Name, target.Count, target.Price));

        // Unlike ToMapped, a null source still yields a new unity object.
        Assert.NotNull(((ItemDto)null).ToUnityDto<ItemDto, ItemUnity>(Guid.NewGuid()));
        var id = Guid.NewGuid();
        // HidingUnity redeclares Id with new, and the override id lands on the hiding property
        // read here.
        Assert.Equal(id, new ItemDto().ToUnityDto<ItemDto, HidingUnity>(id).Id);
    }

    public class Entity
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public Guid? TenantId { get; set; }
        public string ConcurrencyStamp { get; set; }
        public string Extra { get; set; }
    }

    public class Plain
    {
        public string Name { get; set; }
    }

    [Fact]
    public void Automapper_ignore_rules()
    {
        // Plain has no Id, TenantId, ConcurrencyStamp or Extra, so these destination members are
        // unmapped and validation throws.
        Assert.Throws<AutoMapperConfigurationException>(() =>
            new MapperConfiguration(c => c.CreateMap<Plain, Entity>()).AssertConfigurationIsValid());
        // Ignoring destination members that have no source counterpart makes the same map valid.
        new MapperConfiguration(c => c.CreateMap<Plain, Entity>().IgnoreAllPropertiesDestinationWithout())
            .AssertConfigurationIsValid();

        var config = new MapperConfiguration(c =>
        {
            c.CreateMap<Entity, Entity>().IgnoreConcurrencyStamp().IgnoreIdAndTenantId();
            c.CreateMap<Entity, Plain>().IgnoreConcurrencyStamp().IgnoreIdAndTenantId();
        });
        config.AssertConfigurationIsValid();
        var existing = new Entity { Id = Guid.NewGuid(), TenantId = Guid.NewGuid(), ConcurrencyStamp = "old" };
        // Id and TenantId are captured before mapping, so the assertion can prove they weren't
        // overwritten.
        var (id, tenant) = (existing.Id, existing.TenantId);
        var input = new Entity { Name = "n", Id = Guid.NewGuid(), TenantId = Guid.NewGuid(), ConcurrencyStamp = "new", Extra = "x" };

        // Mapping onto the existing instance copies Name and Extra but keeps its Id, TenantId and
        // ConcurrencyStamp.
        config.CreateMapper().Map(input, existing);
        Assert.Equal(("n", id, tenant, "old", "x"), (existing.Name, existing.Id, existing.TenantId, existing.ConcurrencyStamp, existing.Extra));
        // The ignore helpers also work on a map whose destination has none of those members.
        Assert.Equal("n", config.CreateMapper().Map<Plain>(input).Name);
    }
}
