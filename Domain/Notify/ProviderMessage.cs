using Domain.Enum;

namespace Domain.Notify
{
    /// <summary>
    /// Classe de mensagens de retorno de providers, comuns em todos os providers.
    /// </summary>
    public class ProviderMessage
    {
        public ProviderMessageType Type { get; set; } 
        /// <summary>
        /// Recomputed from Type through Humanizer on every read, and it cannot be set.
        /// </summary>
        public string TypeName { get => Type.EnumDescription(); }

        /// <summary>
        /// Mensagem de retorno. Deve ser uma chave do resources de messages no server.core.
        /// </summary>
        public string Message { get; set; }
   
        /// <summary>
        /// Construtor da classe de mensagem do provider.
        /// </summary>
        /// <param name="type">Tipo da mensagem</param>
        /// <param name="message">Mensagem, que é uma chave do resources do server.core</param>
        public ProviderMessage(ProviderMessageType type, string message)
        {
            // Message is stored as given; nothing here checks that it is an existing resource key.
            Type = type;
            Message = message;
        }
    }
}
