namespace ETModel
{
    /// <summary>
    /// A config row (and a saved record): identified by Id.
    /// </summary>
    public interface IConfig
    {
        long Id { get; set; }
    }
}
