namespace Domain.Classes
{
    /// <summary>
    /// A message returned by a notification dispatch, of type success, error or alert.
    /// </summary>
    public class ReturningMessages : Entity
    {
        /// <summary>
        /// Contains the message type( Sucess, Error or Alert)
        /// </summary>
        public string Type { get; set; }

        /// <summary>        
        /// Contains the translated message of the code that identifies the message or records errors in request processing  
        /// </summary>
        public string TranslatedMessage { get; set; }
    }
}
