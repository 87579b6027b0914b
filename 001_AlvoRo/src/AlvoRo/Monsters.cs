using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoRo
{
	/// <summary>
	/// Singleton fed by config rows through ParseLine. It keeps the unlocked list in
	/// "Monsters.data" and the viewed list in "Monsters.data2".
	/// </summary>
	public class Monsters : Singleton<Monsters>, IConfigParser
	{
		public Monsters ()
		{
		}
		// Unity отдает настройки через обьекты, по факту они все сохраняются в одном текст-файле
		// PlayerPrefs -это реализация KVO
		//шифруем сохранения монстров [список рейтов]

		private const string EncriptionPassword = "MONSTERS_SAVE_KEY_PLACEHOLDER";

		private List<Monster> monsters;
		private List<Monster.MnType> unlockedMonsters;
		private List<Monster.MnType> viewedMonsters;

		private Dictionary<Monster.MnType, Monster.MnType> doubleShellInfo;

		//очищение всех зависимостей.


		public string TableKey{ get; set; }

		/// <summary>
		/// Also empties the parsed config list, so ParseLine must run again afterwards.
		/// </summary>
		public void Clear ()
		{
			monsters = new List<Monster> ();
			unlockedMonsters = new List<Monster.MnType> ();
			viewedMonsters = new List<Monster.MnType> ();
			doubleShellInfo = new Dictionary<Monster.MnType, Monster.MnType> ();
		}

		//отдает настройки для данного "слоя" типов (Monster, mod) (Weapon, axe) 
		//по-факту само спортируется согласно ключу методом ParseLine(...)

		public void Init ()
		{
			
			InitTableKey ("monsters");
			Clear ();
		}

		public IEnumerable<Monster> GetAll ()
		{
			return monsters;
		}

		public void InitTableKey (string key)
		{
			this.TableKey = key;
		}


		public bool IsMonsterViewed (Monster.MnType monster)
		{
			return viewedMonsters.Contains (monster);
		
		}

		public void MakeMonsterViewed (Monster.MnType monster)
		{
			// Duplicates are not checked. Each call appends and writes the save.
			viewedMonsters.Add (monster);
			SaveViewedMonsters ();
		
		}
			

		public void MidGameDebug ()
		{
			List<Monster.MnType> mtLocked = new List<Monster.MnType> () {
			
				Monster.MnType.GhoulLifeStealer,
				Monster.MnType.GhostJinkerAmbusher,

				Monster.MnType.GolemLifeStealerDShell,
				Monster.MnType.GolemArmoredJinkedAmbusher,

				Monster.MnType.ScorderArmoredRessurecter,

				Monster.MnType.ZombieJinkedDamager,

				Monster.MnType.SpiderPoisonousAmbushJinker,
				Monster.MnType.SpiderMinionSpawner,

				Monster.MnType.ScorderArmoredHealer,
				Monster.MnType.Cyborg,

				Monster.MnType.CyborgArmoredDamageBuffer,
				Monster.MnType.ZombieJinkedDamager,
				Monster.MnType.ZombieDShellDamager,
				Monster.MnType.GhostJinkerAmbusher,
			};

			// The changes below are in memory only; nothing is saved.
			foreach (var mnType in mtLocked) {
				unlockedMonsters.Remove (mnType);
			}

			foreach (var mn in monsters) {
				// Also locks every monster with more than 200 health.
				if (mn.Health > 200) {
					unlockedMonsters.Remove (mn.Type);
				}
			}

		}

		//разблокорка

		/// <summary>
		/// монстр становится доступен для генерации на локациях
		/// </summary>
		/// <param name="monster">Monster.</param>

		public void Unlock (Monster.MnType monster)
		{
			if (monster == Monster.MnType.None)
				return;
			// No duplicates are added, and the save is written only when the list changes.
			if (!unlockedMonsters.Contains (monster)) {
				unlockedMonsters.Add (monster);
				Save ();
			}
		}

		//debug
		public void UnlockAll ()
		{
			foreach (Monster mn in monsters) {
				if (IsMonsterLocked (mn.Type)) {
					Unlock (mn.Type);
				}
			}
		}



		//получение списка доступных
		public IEnumerable<Monster.MnType> GetAllUnlocked ()
		{

			return unlockedMonsters;
		}

		public int GetAllUnlockedCount ()
		{
			return unlockedMonsters.Count;
		}

		//получает конкретного монстра
		//пока определяется только по mType
		public Monster GetMonsterByType (Monster.MnType mType)
		{
			// First throws InvalidOperationException for a type with no parsed row.
			return monsters.First (m => m.Type == mType);
		}

		public Monster GetMonsterByString (string mName)
		{


			// Enum.Parse is case-sensitive and throws ArgumentException on an unknown name.
			Monster.MnType type = (Monster.MnType)Enum.Parse (typeof(Monster.MnType), mName);

			Monster mn = GetMonsterByType (type);

			return mn;
		}

		public Monster.MnType GetRandomUnlockedMonsterTypeConsideringWeight (int minLevel = 1, List<Monster.MnType> exсept = null)
		{

			//бывает обязательное условие в локации
			if (exсept != null && exсept.Count == unlockedMonsters.Count) {
				// Returns the last unlocked type without checking it against the except list.
				return unlockedMonsters.LastOrDefault (); //немного жеский способ, предполагаем что в локации указаны
				//валидные типы
			}

			int max = 0;
			List<int> sums = new List<int> ();

			//сортируем для статистически верных вероятностей.. а наверное совершенно не нужно
			//но грех не сделать

			SortedList<int, Monster> sMonsters = new SortedList<int, Monster> ();

			int debugnumber = 0;
			for (int i = 0; i < unlockedMonsters.Count; i++) {
				var currTestedMonsterType = unlockedMonsters [i];

				if (exсept != null && exсept.Contains (currTestedMonsterType))
					continue;
				var monster = GetMonsterByType (currTestedMonsterType);


				// Monsters whose MinLevel is above minLevel or negative are left out.
				// ItemDropChance serves as the weight.
				if (monster.MinLevel > minLevel || monster.MinLevel < 0) {
					continue;
				}

				max += monster.ItemDropChance;
				sums.Add (max);
				// Keys are an insertion counter, so sMonsters[i] pairs with sums[i].
				sMonsters.Add (debugnumber++, monster);
			}

			//находим вероятностную сумму
			int number = UnityEngine.Random.Range (0, max);

			//идем по списку сумм(упорядочен по возрастанию - сделан sort alg)
			//...->Sum(6, монстр2)->Sum(12, монстр3)->Sum(16, монстр4)->Sum(28, монстр5)
			//и если наш number лежит в интервале монстр2(к, 12), то возвращаем монстра
			for (int i = 0; i < sums.Count; i++) {
				// Weights 6, 6 and 4 give sums 6, 12 and 16 and number 0..15. Then 0..6 picks the
				// first, 7..12 the second and 13..15 the third.
				if (sums [i] >= number) {
					return sMonsters [i].Type;
				}
			}
			//учитывая особенность , что мы перебираем список монстров, то можем вернуть первого или последнего 
			Debug.LogWarning ("не найден случайный монстр. берем первого");

			// Reached when nothing is eligible. An empty unlocked list returns the enum's default
			// value.
			return unlockedMonsters.LastOrDefault ();
		}


		//возвращает случайного монстра (деф раш)
		public Monster.MnType GetRandomMonster ()
		{
			// Picks from every parsed monster, locked or not. The integer Range excludes its upper
			// bound.
			return monsters [UnityEngine.Random.Range (0, monsters.Count)].Type;
		}

		//проверить на "открытость" монстра
		public bool IsMonsterLocked (Monster.MnType monster)
		{
			return !unlockedMonsters.Contains (monster);
		}

		//имеет немного странный функционал, сделан на опережение.
		public Monster.MnType GetDoubleShell (Monster.MnType monster)
		{
			// Throws KeyNotFoundException for a type with no doubleshell row.
			return doubleShellInfo [monster];
		}

		//специальный метод для слаймов
		public Monster.MnType GetRandomSlime ()
		{
			var slimes = new List<Monster.MnType> () {

				Monster.MnType.SlimeBlue,
				Monster.MnType.SlimeGreen,
				Monster.MnType.SlimeRed,
			};

			return slimes [UnityEngine.Random.Range (0, slimes.Count)];
		}

		//интерфейсный метод парсинга настроек.
		//Определена в IConfigParser
		public void ParseLine (string[] parsed, string currentHeader)
		{

			// Dictionary.Add throws on a second row for the same base type.
			if (currentHeader.Contains ("doubleshell")) {
				Monster.MnType basicShellType = (Monster.MnType)Enum.Parse (typeof(Monster.MnType), parsed [0]);
				Monster.MnType doubleShellType = (Monster.MnType)Enum.Parse (typeof(Monster.MnType), parsed [1]);

				doubleShellInfo.Add (basicShellType, doubleShellType);
				return;
			}

			// Columns: type, health, exp, gold from, gold to, space-separated abilities or "none",
			// then the weight.
			Monster.MnType mType = (Monster.MnType)Enum.Parse (typeof(Monster.MnType), parsed [0]);
			int health = Convert.ToInt32 (parsed [1]);
			int exp = Convert.ToInt32 (parsed [2]);
			int goldFrom = Convert.ToInt32 (parsed [3]);
			int goldTo = Convert.ToInt32 (parsed [4]);

			List<Monster.AbilityType> abilities = new List<Monster.AbilityType> ();
			if (!parsed [5].Equals ("none")) {
				string[] splitteAbilities = parsed [5].Split (new char[]{ ' ' });
				foreach (string a in splitteAbilities) {
					abilities.Add (
						(Monster.AbilityType)Enum.Parse (typeof(Monster.AbilityType), a));
				}
			}

			int dropChance = Convert.ToInt32 (parsed [6]);

			monsters.Add (new Monster (mType, health, exp, goldFrom, 
				goldTo, abilities, dropChance));
		}

		//save/load functions ---- методы сохранения и загрузки

		//полный список открытых мнстров
		private void Save ()
		{
			// Unlocked types are stored as integer ids separated by spaces.
			PlayerPrefs.SetString ("Monsters.data", 
				B64X.Encrypt (
					string.Join (" ", 
						unlockedMonsters.Select (l => ((int)l).ToString ()).ToArray ()),
					EncriptionPassword));
		}

		private void SaveViewedMonsters ()
		{
			PlayerPrefs.SetString ("Monsters.data2", 
				B64X.Encrypt (
					string.Join (" ", viewedMonsters.Select (l => ((int)l).ToString ()).ToArray ()),
					EncriptionPassword));
		}

		//сетает типы Maggot, Scorder, Ghost как открытые 
		//имеет смысл если вызывается инициализация таблицы монстров.
		public void unlockMonsters1 ()
		{
			// Only Maggot is checked. If it is already unlocked, Scorder and Ghost are not
			// touched.
			if (!IsMonsterLocked (Monster.MnType.Maggot))
				return;

			Unlock (Monster.MnType.Maggot);
			Unlock (Monster.MnType.Scorder);
			Unlock (Monster.MnType.Ghost);
		}

		//аналогично1
		public void unlockMonsters2 ()
		{
			if (!IsMonsterLocked (Monster.MnType.Spider))
				return;

			Unlock (Monster.MnType.Spider);
			Unlock (Monster.MnType.SpiderPoisonous);
		}
		//загрузка списка типов из файла сохранения.
		public void Load ()
		{
			// Appends to the lists without clearing them, so a repeat call duplicates entries.
			// With no unlocked save, the viewed list is not loaded either.
			string unlockedMonstersString = PlayerPrefs.GetString ("Monsters.data", string.Empty);
			string temp = unlockedMonstersString;
			if (string.IsNullOrEmpty (unlockedMonstersString))
				return;

			unlockedMonstersString = B64X.Decrypt (temp, EncriptionPassword);
			unlockedMonsters.AddRange (unlockedMonstersString.Split (new char[]{ ' ' }).
			Select (l => (Monster.MnType)Convert.ToInt32 (l)).ToArray ());

			LoadViewedMonsters ();
		}

		//аналогично
		private void LoadViewedMonsters ()
		{
			string viewedMonstersString = PlayerPrefs.GetString ("Monsters.data2", string.Empty);

			if (string.IsNullOrEmpty (viewedMonstersString))
				return;
			viewedMonstersString = B64X.Decrypt (viewedMonstersString, EncriptionPassword);
			viewedMonsters.AddRange (viewedMonstersString.Split (new char[]{ ' ' }).
				Select (l => (Monster.MnType)Convert.ToInt32 (l)).ToArray ());
		}



		public void CheckConsistency ()
		{
			//немного непонятный метод. он должен проверять согласованность настроек в таблице и
			if (monsters == null)
				return;
			
			
			Debug.Log("<color=yellow>Check monsters consistency</color>");
			//по-видимому предполагается что список монстров может отсутствовать (?)
			if (unlockedMonsters == null) {
				Clear ();
				Load ();
			}

			foreach (var mn in this.monsters) {
				// Only a positive MinLevel that is not above the current raid id unlocks the
				// monster.
				if (mn.MinLevel <= PlayerProgressManager.Instance.CurrentRaidId && mn.MinLevel > 0) {
					Debug.Log ("unlocking " + mn.Type);
					Unlock (mn.Type); // и если поле minLevel не пустое и равно или меньше открытого уровня то
					//открываем монстра
				}
			}

		}
	}
}
