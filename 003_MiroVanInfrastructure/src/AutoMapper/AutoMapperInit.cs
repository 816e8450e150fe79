/*
 * Registers the four model mapping profiles with AutoMapper's static mapper, then validates the
 * configuration so an unmapped destination member throws at start-up instead of at first map.
 */
using AutoMapper;
using MiroVan.Model.AutoMapperProfile;

namespace MiroVan.Infrastructure.AutoMapper
{
    public class AutoMapperInit
    {
        public static void RegisterAutoMapper()
        {
            Mapper.Initialize(cfg =>
            {
                cfg.AddProfile<CourseProfile>();
                cfg.AddProfile<CommentProfile>();
                cfg.AddProfile<LiveProfile>();
                cfg.AddProfile<BaseProfile>();
            });
            Mapper.AssertConfigurationIsValid();
        }
    }
}
