/*
 * Reads global game parameters as key/value lines from the "globalparams" table, whose key the
 * constructor sets; only the heal terminal cost is picked out.
 */
namespace AlvoRo
{
    public class GlobalParamsManager : Singleton<GlobalParamsManager>, IConfigParser
    {
        public GlobalParamsManager()
        {
            InitTableKey("globalparams");
        }
        public string TableKey { get; set; }
        public int HealTerminalDnaCost { get; private set; }
        /// <summary>
        /// Does nothing, so HealTerminalDnaCost keeps its last parsed value across reloads.
        /// </summary>
        public void Clear()
        {
        }

        public void InitTableKey(string key)
        {
            TableKey = key;
        }

        public void ParseLine(string[] parsed, string currentHeader)
        {
            string key = parsed[0];
            string value = parsed[1];
            // Keys match case-sensitively and unknown keys are ignored; a non-integer value makes
            // int.Parse throw.
            switch (key)
            {
                case "HealTerminalCost":
                    // The cost is taken from the parsed value column.
                    HealTerminalDnaCost = int.Parse(value);
                    break;
                default:
                    break;
            }
        }
    }
}
