using System.Threading.Tasks;
using Domain.Classes;
using Domain.Interfaces;

namespace Domain.DatabaseAiStartup
{
    /// <summary>
    /// Seeds the WMS event types; Type and ApiName differ only in case, since the WMS hook is
    /// registered by ApiName and removed by Type.
    /// </summary>
    public class EventTypeStart
    {
        private readonly IEventTypeRepository eventTypeRepository;

        public EventTypeStart(IEventTypeRepository eventTypeRepository)
        {
            this.eventTypeRepository = eventTypeRepository;
        }

        public async Task Create()
        {
            await eventTypeRepository.Add(new EventType { Type = "ORDER_SHIPPED", ApiName = "order_shipped", Name = "Pedido expedido" });
            await eventTypeRepository.Add(new EventType { Type = "RECEIPT_CLOSED", ApiName = "receipt_closed", Name = "Recebimento encerrado" });
        }
    }
}
