/*
 * Registers an AutoMapper map that copies the service-layer OSS credential type into the
 * model-layer AliOssAccessOauthModel.
 */
using AutoMapper;
using MiroVan.Model.Base;
using MiroVan.ServiceModel.Base;

namespace MiroVan.Model.AutoMapperProfile
{
    public class BaseProfile: Profile
    {
        public BaseProfile()
        {
            this.CreateMap<AliOssAccessOauthModelService, AliOssAccessOauthModel>();
        }
    }
}
