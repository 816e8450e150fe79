/*
 * Autofac module registering CommentService as ICommentService; SingleInstance means every resolve
 * gets the same object.
 */
using Autofac;
using MiroVan.IServices.Comment;
using MiroVan.Services.Comment;

namespace MiroVan.Infrastructure.DI.DIRegister
{
    public class CommentModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CommentService>().As<ICommentService>().SingleInstance();
        }
    }
}
