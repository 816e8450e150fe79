/*
 * Autofac module registering CurriculumService and CourseService under their interfaces, each as a
 * single instance that every resolve in the container shares.
 */
using Autofac;
using MiroVan.IServices.Course;
using MiroVan.Services.Course;

namespace MiroVan.Infrastructure.DI.DIRegister
{
    public class CourseModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CurriculumService>().As<ICurriculumService>().SingleInstance();
            builder.RegisterType<CourseService>().As<ICourseService>().SingleInstance();
        }
    }
}
