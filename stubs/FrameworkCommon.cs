// Stand-in for the portal framework's tenant settings and object mapping.
using AutoMapper;

namespace GALREVAN.Framework.Common;

public class TenantSettings
{
    public string ApplicationId { get; set; }
}

public static class AutoMapperUtils
{
    public static TDestination AutoMap<TSource, TDestination>(TSource source) =>
        new MapperConfiguration(x => x.CreateMap<TSource, TDestination>()).CreateMapper().Map<TDestination>(source);
}
