using System.Threading.Tasks;
using Domain.Classes;
using Domain.Interfaces;

namespace Domain.DatabaseAiStartup
{
    /// <summary>
    /// Seeds one provider per query provider. Id 1 is the Fenleto WMS database, read with the
    /// Oracle builder; the start's factory maps these ids to the builders.
    /// </summary>
    public class ProviderStart
    {
        private readonly IProviderRepository providerRepository;

        public ProviderStart(IProviderRepository providerRepository)
        {
            this.providerRepository = providerRepository;
        }

        public async Task Create()
        {
            await providerRepository.Add(new Provider { Id = 1, Description = "Fenleto WMS" });
            await providerRepository.Add(new Provider { Id = 2, Description = "MySQL" });
            await providerRepository.Add(new Provider { Id = 3, Description = "SQL Server" });
            await providerRepository.Add(new Provider { Id = 4, Description = "Oracle" });
            await providerRepository.Add(new Provider { Id = 5, Description = "API" });
            await providerRepository.Add(new Provider { Id = 6, Description = "API On-Premisse" });
        }
    }
}
