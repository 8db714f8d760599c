// Stand-in for the Autofac.Extras.CommonServiceLocator package (not served by the NuGet
// registry here): a CommonServiceLocator implementation that resolves services from an
// Autofac container, by type or by name.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext container;

        public AutofacServiceLocator(IComponentContext container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException(nameof(serviceType));
            }

            return key == null
                ? container.Resolve(serviceType)
                : container.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException(nameof(serviceType));
            }

            Type enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            var instances = (IEnumerable)container.Resolve(enumerableType);
            return instances.Cast<object>().ToList();
        }
    }
}
