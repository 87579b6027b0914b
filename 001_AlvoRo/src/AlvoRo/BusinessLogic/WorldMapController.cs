/*
 * Maintains a scrolling world map as three lists of spans along one axis: background sections,
 * points and locations. The constructor restores the map when all four saved keys exist; otherwise
 * it generates a fresh map and saves it. MoveCurrentPosition advances the position, drops spans
 * that end at or behind CurrentPosition minus VisibleAreaHalfSize, refills each list to its fixed
 * count by appending past its furthest span, and saves. Each list is stored as space-separated
 * ToString forms that LoadMapSections and LoadMapObjects split back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AlvoRo.Client;

namespace AlvoRo.BusinessLogic
{
	public class WorldMapController
	{
		/// <summary>
		/// The sizes that FillSectionsAndPoints keeps the sections, points and locations lists at.
		/// </summary>
		public const int SectionsMaxCount = 6;
		public const int PointsMaxCount = 4;
		public const int LocationsMaxCount = 12;
		public const int VisibleAreaHalfSize = 120;

		public int CurrentPosition { get; private set; }
		public List<WorldMapSection> Sections { get; private set; }
		public List<WorldMapObject> Points { get; private set; }
		public List<WorldMapObject> Locations { get; private set; }

		public WorldMapController()
		{
			Sections = new List<WorldMapSection>();
			Points = new List<WorldMapObject>();
			Locations = new List<WorldMapObject>();

			// If even one key is missing, all saved data is ignored and a new map is generated.
			if(UnityEngine.PlayerPrefs.HasKey("WorldMapController.data1") 
			&& UnityEngine.PlayerPrefs.HasKey("WorldMapController.data2")
			&& UnityEngine.PlayerPrefs.HasKey("WorldMapController.data3")
			&& UnityEngine.PlayerPrefs.HasKey("WorldMapController.data4"))
			{
				Load();
			}
			else
			{
				FillSectionsAndPoints();
				Save();
			}
		}

		public void MoveCurrentPosition(int value)
		{
			CurrentPosition += value;
			// Example: a position of 300 gives a threshold of 180. A span at 100 with width 60
			// ends at 160, which is ≤ 180, so it is removed.
			Sections.RemoveAll(s => s.IsLowerOrEqualThen(CurrentPosition - VisibleAreaHalfSize));
			Points.RemoveAll(p => p.IsLowerOrEqualThen(CurrentPosition - VisibleAreaHalfSize));
			Locations.RemoveAll(l => l.IsLowerOrEqualThen(CurrentPosition - VisibleAreaHalfSize));
			FillSectionsAndPoints(); 
			Save();
		}

		private void Save()
		{
			UnityEngine.PlayerPrefs.SetInt("WorldMapController.data1", CurrentPosition);
			UnityEngine.PlayerPrefs.SetString("WorldMapController.data2", string.Join(" ", Sections.Select(s => s.ToString()).ToArray()));
			UnityEngine.PlayerPrefs.SetString("WorldMapController.data3", string.Join(" ", Locations.Select(l => l.ToString()).ToArray()));
			UnityEngine.PlayerPrefs.SetString("WorldMapController.data4", string.Join(" ", Points.Select(p => p.ToString()).ToArray()));
		}

		private void Load()
		{
			CurrentPosition = UnityEngine.PlayerPrefs.GetInt("WorldMapController.data1", 0);

			var sections = UnityEngine.PlayerPrefs.GetString("WorldMapController.data2", string.Empty);
			// An empty list is skipped here because splitting "" yields one empty token, and
			// Convert.ToInt32 throws on that token.
			if(!string.IsNullOrEmpty(sections))
				Sections.AddRange(LoadMapSections(sections));

			var locations = UnityEngine.PlayerPrefs.GetString("WorldMapController.data3", string.Empty);
			if(!string.IsNullOrEmpty(locations))
				Locations.AddRange(LoadMapObjects(locations));

			var points = UnityEngine.PlayerPrefs.GetString("WorldMapController.data4", string.Empty);
			if(!string.IsNullOrEmpty(points))
				Points.AddRange(LoadMapObjects(points));
		}

		/// <summary>
		/// Each token has the form "width_position", as written by WorldMapObject.ToString.
		/// </summary>
		private List<WorldMapObject> LoadMapObjects(string source)
		{
			var list = new List<WorldMapObject>();
			var objectsInfo = source.Split(' ');
			foreach (var objInfo in objectsInfo) 
			{
				var data = objInfo.Split('_');
				list.Add(new WorldMapObject(data));
			}
			return list;
		}
		
		private List<WorldMapSection> LoadMapSections(string source)
		{
			var list = new List<WorldMapSection>();
			var objectsInfo = source.Split(' ');
			foreach (var objInfo in objectsInfo) 
			{
				var data = objInfo.Split('_');
				list.Add(new WorldMapSection(data));
			}
			return list;
		}

		/// <summary>
		/// The three lists are refilled independently, each from its own furthest span.
		/// </summary>
		private void FillSectionsAndPoints()
		{
			while(Sections.Count < SectionsMaxCount)
				AddSection();
			
			while(Points.Count < PointsMaxCount)
				AddPoint();

			while(Locations.Count < LocationsMaxCount)
				AddLocation();
		}

		/// <summary>
		/// The roll is passed as the small flag. If any existing section is narrower than 160, the
		/// threshold is 100, so the roll can never exceed it and the new section is wide. Otherwise
		/// the threshold is 70, so rolls 71–100 give a small section. An empty list gives a top of
		/// 0 and a threshold of 0, so any roll above 0 gives a small section.
		/// </summary>
		private void AddSection()
		{
			var surePlaceNotSmall = false;
			var probablyDoNotAddNotSmall = 70;
			foreach (var section in Sections) 
			{
				if(section.Width < 160)
				{
					surePlaceNotSmall = true;
					break;
				}
			}
			if(surePlaceNotSmall)
				probablyDoNotAddNotSmall = 100;

			var lastPos = GetTopSectionPosition();
			if(lastPos == 0)
				probablyDoNotAddNotSmall = 0;

			Sections.Add(GenerateSection(UnityEngine.Random.Range(0, 101) > probablyDoNotAddNotSmall, lastPos));
		}


		/// <summary>
		/// Points are 240 wide and locations are 60 wide. Each new one starts exactly where the
		/// furthest existing one ends.
		/// </summary>
		private void AddPoint()
		{
			var lastPos = GetTopPointPosition();
			Points.Add(new WorldMapObject(240, lastPos));
		}

		private void AddLocation()
		{
			var lastPos = GetTopLocationPosition();
			Locations.Add(new WorldMapObject(60, lastPos));
		}

		/// <summary>
		/// Returns the end of the span with the greatest Position; on ties the later span wins
		/// because of &lt;=. An empty list returns 0. Example: sections at 0 (width 160) and 160
		/// (width 48) give 208.
		/// </summary>
		private int GetTopSectionPosition()
		{
			var top = 0;
			var width = 0;
			foreach (var section in Sections) 
			{
				if(top <= section.Position)
				{
					top = section.Position;
					width = section.Width;
				}
			}
			return top + width;
		}

		private int GetTopPointPosition()
		{
			var top = 0;
			var width = 0;
			foreach (var point in Points) 
			{
				if(top <= point.Position)
				{
					top = point.Position;
					width = point.Width;
				}
			}
			return top + width;
		}

		private int GetTopLocationPosition()
		{
			var top = 0;
			var width = 0;
			foreach (var loc in Locations) 
			{
				if(top <= loc.Position)
				{
					top = loc.Position;
					width = loc.Width;
				}
			}
			return top + width;
		}

		/// <summary>
		/// Small sections are 48 wide with background and station 0. Wide sections are 160 wide,
		/// with each id drawn from 1 to 7, because the int Random.Range excludes 8.
		/// </summary>
		private WorldMapSection GenerateSection(bool small, int position)
		{
			var back = 0;
			var station = 0;
			var width = 48;
			if(!small)
			{
				width = 160;
				back = UnityEngine.Random.Range(1, 8);
				station = UnityEngine.Random.Range(1, 8);
			}
			return new WorldMapSection(back, station, width, position);
		}
	}
}
