// Stand-in for the terminal's Microsoft.Practices.ServiceLocation: a thin shim handing on to the served CommonServiceLocator
// package, with the locator over a MEF container that the host sets.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>服务定位器接口（同 CommonServiceLocator 的接口）</summary>
    public interface IServiceLocator : CommonServiceLocator.IServiceLocator
    {
    }

    public static class ServiceLocator
    {
        /// <summary>
        /// Unlike the real Microsoft.Practices.ServiceLocation, which keeps its own provider, this
        /// shares CommonServiceLocator's provider and casts its result, so a locator lacking this
        /// interface throws InvalidCastException.
        /// </summary>
        public static IServiceLocator Current => (IServiceLocator)CommonServiceLocator.ServiceLocator.Current;

        public static void SetLocatorProvider(Func<IServiceLocator> provider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => provider());
        }
    }

    /// <summary>服务定位器：从 MEF 容器取导出</summary>
    public class MefServiceLocator : CommonServiceLocator.ServiceLocatorImplBase, IServiceLocator
    {
        private readonly CompositionContainer container;

        public MefServiceLocator(CompositionContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            var contract = key ?? AttributedModelServices.GetContractName(serviceType);
            var export = container.GetExports(serviceType, null, contract).FirstOrDefault();
            if (export == null)
            {
                throw new CommonServiceLocator.ActivationException("未找到服务 " + contract);
            }
            return export.Value;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return container.GetExports(serviceType, null, AttributedModelServices.GetContractName(serviceType)).Select(x => x.Value);
        }
    }
}
