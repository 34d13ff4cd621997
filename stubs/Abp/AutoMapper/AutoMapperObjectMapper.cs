// Stand-in for the ABP package Volo.Abp.AutoMapper, which is not served here: IObjectMapper handing on to AutoMapper.
using AutoMapper;
using Microsoft.Extensions.Options;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.AutoMapper;

/// <summary>
/// Maps with an AutoMapper mapper built once, on first use, from AbpAutoMapperOptions.
/// </summary>
public class AutoMapperObjectMapper : IObjectMapper
{
    private readonly Lazy<IMapper> _mapper;

    public AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options, IServiceProvider serviceProvider)
    {
        _mapper = new Lazy<IMapper>(() =>
        {
            var configuration = new MapperConfiguration(expression =>
            {
                foreach (var configurator in options.Value.Configurators)
                {
                    configurator(expression);
                }
            });
            return configuration.CreateMapper(serviceProvider.GetService);
        });
    }

    public TDestination Map<TSource, TDestination>(TSource source)
    {
        return _mapper.Value.Map<TSource, TDestination>(source);
    }
}
