/*
 * Adds RandomId to MVC's service collection as a transient, leaving any existing registration in
 * place because TryAdd skips types that are already registered.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceExtensions
    {
        public static IMvcBuilder AddRandomId(this IMvcBuilder mvc)
        {
            //reg RandomId service
            mvc.Services.TryAddTransient<RandomId>();
            return mvc;
        }
    }
}
