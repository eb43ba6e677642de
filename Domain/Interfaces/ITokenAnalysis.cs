namespace Domain.Interfaces
{
    /// <summary>
    /// Checks an encrypted login token and returns its login, or an empty string when it is not
    /// valid; messages are in the given language.
    /// </summary>
    public interface ITokenAnalysis
    {
        string Analysis(byte[] token, int language);
    }
}
