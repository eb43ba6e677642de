namespace Message
{
    /// <summary>
    /// Anchor of the Messages resources (Messages.resx and one file per culture), read through
    /// ResourceManager.
    /// </summary>
    public class Messages
    {
    }
}
