using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Start
{
    /// <summary>
    /// The one registration of the back end's classes; the program and the tests build their
    /// services here.
    /// </summary>
    public static class Registration
    {
        public static ServiceCollection Build(IConfiguration configuration)
        {
            var services = new ServiceCollection();
            services.AddSingleton(configuration);

            return services;
        }
    }
}
