/*
 * Reads the "config" text resource and hands its rows to registered parsers. The text is split
 * into lines. A line starting with '#' is a table header. It picks, by substring match on
 * TableKey, which parser receives the tab-separated rows below it, along with the full header
 * text. Parsers must be added with AddParser before Load is called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
    public class ConfigLoader : Singleton<ConfigLoader>
    {
        List<IConfigParser> parsers;

        public ConfigLoader()
        {
            parsers = new List<IConfigParser>();
        }

        public void AddParser(IConfigParser parser)
        {
            parsers.Add(parser);
        }

        public void Load()
        {
            TextAsset configFile = Resources.Load("config") as TextAsset;

            if (configFile == null)
            {
                Debug.LogError("Cannot open config");
                return;
            }

            string[] configLines = configFile.text.Split('\n');

            bool isWriting = false;
            IConfigParser currentParser = null;
            string headParams = string.Empty;

            foreach(string str in configLines)
            {
                if (string.IsNullOrEmpty(str)) continue;

                // After a header that matched a parser, the very next non-empty line is dropped,
                // so table rows start on the second line after the header.
                if (isWriting)
                {
                    isWriting = false;
                    continue;
                }
                // Any line holding #end is skipped. This check runs before the header test, so a
                // header containing #end is ignored as well.
                if (str.Contains("#end")) continue;

                if (str[0] == '#')
                {
                    headParams = str;
                    currentParser = null;

                    foreach(IConfigParser parser in parsers)
                    {
                        // If several keys match one header, the last registered parser wins. A
                        // header with no match leaves no parser selected.
                        if (str.Contains(parser.TableKey))
                        {
                            isWriting = true;
                            currentParser = parser;
                        }
                    }

                    continue;
                }

                if (currentParser != null)
                {
                    currentParser.ParseLine(str.Split('\t'), headParams);
                }
            }

        }

    }
}
