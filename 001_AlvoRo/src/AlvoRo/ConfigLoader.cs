/*
 * Reads the "config" text resource line by line and hands each tab-separated data row to the
 * registered parser chosen by the most recent '#' header line. Clear must run before AddParser,
 * because the parser list is only created there. Load then walks the text once and carries the
 * current parser and header across lines.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{

public class ConfigLoader : Singleton<ConfigLoader>
{
    List<IConfigParser> parsers;

    public ConfigLoader()
    {

    }

    public void AddParser(IConfigParser parser)
    {
        parser.Clear();
        parsers.Add(parser);
    }

    public void Clear()
    {
        parsers = new List<IConfigParser>();
    }

    public void Load()
    {
        TextAsset text_asset = Resources.Load("config") as TextAsset;
        if (text_asset == null)
        {
            Debug.LogError("Cannot open config");
            return;
        }
        string[] lines = text_asset.text.Split('\n');

        bool skip_line = false;
        IConfigParser parser = null;
        string table_str = string.Empty;
        foreach (string line in lines)
        {
            if (string.IsNullOrEmpty(line)) continue;
            // The line right after a matched header is dropped, so the first row under each
            // recognised header never reaches its parser.
            if (skip_line) { skip_line = false; continue; }
            if (line.Contains("#end")) continue;
            if (line[0] == '#')
            {
                table_str = line;
                foreach (IConfigParser p in parsers)
                {
                    // The loop keeps going after a match, so when several parsers' keys occur in
                    // one header, the last registered one is used.
                    if (line.Contains(p.TableKey))
                    {
                        skip_line = true;
                        parser = p;
                        continue;
                    }
                }
            }
            else
            {
                if (parser != null)
                {
                    parser.ParseLine(line.Split('\t'), table_str);
                }
            }
        }
    }
}

}
