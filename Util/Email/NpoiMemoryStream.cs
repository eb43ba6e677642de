using System.IO;

namespace Util.Email
{
    /// <summary>
    /// Fluxo de memória NPOI personalizado para permitir que o fluxo de memória fique aberto após uma operação de leitura ou escrita.
    /// </summary>
    public class NpoiMemoryStream : MemoryStream
    {
        public NpoiMemoryStream()
        {
            AllowClose = true;
        }

        /// <summary>
        /// Se o stream pode ser fechado
        /// </summary>
        public bool AllowClose { get; set; }

        /// <summary>
        /// Fecha stream
        /// </summary>
        public override void Close()
        {
            // With AllowClose false, Close and Dispose both leave the stream open; set it true
            // before disposing to release it.
            if (AllowClose)
            {
                base.Close();
            }
        }
    }
}
