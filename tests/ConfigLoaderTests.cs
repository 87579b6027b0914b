// The rules of the "config" text asset that every job's data rests on (BusinessLogic/ConfigLoader).
using System.Collections.Generic;
using System.IO;
using AlvoRo.BusinessLogic;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ConfigLoaderTests
	{
		private class Recorder : IConfigParser
		{
			public readonly List<string> Rows = new List<string>();

			public string TableKey { get; set; }

			public void InitTableKey(string key)
			{
				TableKey = key;
			}

			public void ParseLine(string[] parsed, string currentHeader)
			{
				Rows.Add(currentHeader + "|" + string.Join(",", parsed));
			}
		}

		[Fact]
		public void RowsReachTheParserWhoseKeyTheHeaderHoldsAfterTheColumnRow()
		{
			string dir = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(dir, "config.txt"),
				"#monsters_doubleshell\n\ntype\tsecondShell\nGhoulArmored\tGhoul\n#end\n#perks\ntype\tvalue\nHealth\t5\n#unknown\nDamage\t1\n");
			string old = Player.ResourcesPath;
			Player.ResourcesPath = dir;
			try
			{
				Recorder monsters = new Recorder();
				monsters.InitTableKey("monsters");
				Recorder perks = new Recorder();
				perks.InitTableKey("perks");
				ConfigLoader loader = new ConfigLoader();
				loader.AddParser(monsters);
				loader.AddParser(perks);

				loader.Load();

				// The empty line does not count as the skipped column row; a header that matches no key selects no parser.
				Assert.Equal(new[] { "#monsters_doubleshell|GhoulArmored,Ghoul" }, monsters.Rows);
				Assert.Equal(new[] { "#perks|Health,5" }, perks.Rows);
			}
			finally
			{
				Player.ResourcesPath = old;
				Directory.Delete(dir, true);
			}
		}
	}
}
