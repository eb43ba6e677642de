namespace Domain.Interfaces
{
    /// <summary>
    /// Analyses a byte payload and returns a message in the given language.
    /// </summary>
    public interface ITokenAnalysis
    {
        string Analysis(byte[] values, int language);
    }
}
