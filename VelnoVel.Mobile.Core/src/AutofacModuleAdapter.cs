/*
 * Adapts a VelnoVel IoCModuleBase into an Autofac module: when Autofac loads it, the wrapped
 * module receives the builder wrapped in AutofacContainerBuilder.
 */
using Autofac; 
using VelnoVel.Core;

namespace VelnoVel.Mobile.Core
{ 
    public class AutofacModuleAdapter : global::Autofac.Module
    {
        public AutofacModuleAdapter(IoCModuleBase module)
        {
            VelnoVel.Core.Check.ArgumentNotNull(module, nameof(module));

            Module = module;
        }

        private IoCModuleBase Module { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            Module.LoadInternal(new AutofacContainerBuilder(builder));
        }
    }
}
