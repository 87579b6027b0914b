namespace AlvoRo.BusinessLogic
{
    /// <summary>
    /// A config table reader: ConfigLoader hands it every row of the tables whose header contains
    /// TableKey.
    /// </summary>
    public interface IConfigParser
    {
        string TableKey { get; set; }

        void InitTableKey(string key);

        void ParseLine(string[] parsed, string currentHeader);
    }
}
