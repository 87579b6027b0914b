/*
 * Builds a horizontally scrolling map from three strips: sections (backgrounds and stations),
 * points 240 units wide and locations 60 wide. Each object covers Position up to Position+Width.
 * The constructor restores saved strips or generates new ones. MoveCurrentPosition drops objects
 * that end behind the visible window and appends new ones after the furthest end until each strip
 * is back to its fixed count. TestCurrentPosition jumps to a level's position and rebuilds every
 * strip. Each change is saved as space-separated objects whose fields are joined with '_'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
  public class WorldMapObject
  {
    public WorldMapObject()
    {
      
    }
    public WorldMapObject(int width, int position)
    {
      Width = width;
      Position = position;
    }
    public WorldMapObject(string[] data)
    {
      Width = Convert.ToInt32(data[0]);
      Position = Convert.ToInt32(data[1]);
    }

    public int Position
    {
      get;
      protected set;
    }

    public int Width
    {
      get;
      protected set;
    }

    /// <summary>
    /// True when the object ends at or before value; for Position 100 and Width 60, this holds for
    /// values of 160 and up.
    /// </summary>
    public bool IsLowerOrEqualThen(int value)
    {
      return value >= Position + Width;
    }

    /// <summary>
    /// True when the object starts at or after value.
    /// </summary>
    public bool IsHighterOrEqualThen(int value)
    {
      return value <= Position;
    }

    /// <summary>
    /// Writes "Width_Position", the same field order the string[] constructor reads back.
    /// </summary>
    public override string ToString()
    {
      return Width + "_" + Position;
    }

  }

  public class WorldMapSection : WorldMapObject
  {
    public const int SmallBackgroundId = 0;
    public const int MaxBackgroundId = 7;
    public const int MinStationId = 1;
    public const int MaxStationId = 7;
    public WorldMapSection(int backgroundId, int stationId, int width, int position) : base(width, position)
    {
      BackroundId = backgroundId;
      StationId = stationId;
    }

    /// <summary>
    /// Reads the fields in the same order that ToString writes them.
    /// </summary>
    public WorldMapSection(string[] data)
    {
      BackroundId = Convert.ToInt32(data[0]);
      StationId = Convert.ToInt32(data[1]);
      Width = Convert.ToInt32(data[2]);
      Position = Convert.ToInt32(data[3]);
    }
    
    public int BackroundId
    {
      get;
      private set;
    }

    public int StationId
    {
      get;
      private set;
    }

    public override string ToString()
    {
      return BackroundId + "_" + StationId + "_" + Width + "_" + Position;
    }
  }
  
  public class WorldMapController
  {
    public const int SectionsMaxCount = 6;
    public const int PointsMaxCount = 4;
    public const int LocationsMaxCount = 12;
    /// <summary>
    /// Objects that end at or before CurrentPosition minus this value count as behind the view and
    /// are removed.
    /// </summary>
    public const int VisibleAreaHalfSize = 120;
    
    public WorldMapController()
    {
      Sections = new List<WorldMapSection>();
      Points = new List<WorldMapObject>();
      Locations = new List<WorldMapObject>();

      // All four keys must exist; if any is missing, a new map is generated from position 0 and
      // saved.
      if (PlayerPrefs.HasKey("WorldMapController.data1") && PlayerPrefs.HasKey("WorldMapController.data2") 
      && PlayerPrefs.HasKey("WorldMapController.data3") && PlayerPrefs.HasKey("WorldMapController.data4")) 
      {
        Load();
      }
      else
      {
        FillSectionsAndPoints();
        Save();
      }
    }

    public int CurrentPosition
    {
      get;
      private set;
    }

    public List<WorldMapSection> Sections
    {
      get;
      private set;
    }

    public List<WorldMapObject> Points
    {
      get;
      private set;
    }

    public List<WorldMapObject> Locations
    {
      get;
      private set;
    }

    /// <summary>
    /// Integer division maps levels 1 to 3 to position 0, levels 4 to 6 to 180 and level 7 to 360.
    /// The strips are rebuilt only when that position differs from the current one.
    /// </summary>
    public void TestCurrentPosition(int level)
    {
      int perLevel = (level - 1) / 3 * 180;
      if (perLevel != CurrentPosition)
      {
        CurrentPosition = perLevel;
        Sections.Clear();
        Points.Clear();
        Locations.Clear();
        reFillSectionsAndPoints();

        Save();
      }
    }

    /// <summary>
    /// For example, after moving to 300 the cutoff is 180, so a location at 120 with width 60 ends
    /// at 180 and is removed.
    /// </summary>
    public void MoveCurrentPosition(int value)
    {
      CurrentPosition += value;

      Sections.RemoveAll(s => s.IsLowerOrEqualThen(CurrentPosition - VisibleAreaHalfSize));
      Points.RemoveAll(p => p.IsLowerOrEqualThen(CurrentPosition - VisibleAreaHalfSize));
      Locations.RemoveAll(l => l.IsLowerOrEqualThen(CurrentPosition - VisibleAreaHalfSize));

      FillSectionsAndPoints();

      Save();
    }

    void Save()
    {
      PlayerPrefs.SetInt("WorldMapController.data1", CurrentPosition);
      PlayerPrefs.SetString("WorldMapController.data2", string.Join(" ", Sections.Select(s => s.ToString()).ToArray()));
      PlayerPrefs.SetString("WorldMapController.data3", string.Join(" ", Locations.Select(l => l.ToString()).ToArray()));
      PlayerPrefs.SetString("WorldMapController.data4", string.Join(" ", Points.Select(p => p.ToString()).ToArray()));
    }

    void Load()
    {
      CurrentPosition = PlayerPrefs.GetInt("WorldMapController.data1", 0);
      
      string source = PlayerPrefs.GetString("WorldMapController.data2", string.Empty);
      if (!string.IsNullOrEmpty(source))
      {
        Sections.AddRange(LoadMapSections(source));
      }

      source = PlayerPrefs.GetString("WorldMapController.data3", string.Empty);
      if (!string.IsNullOrEmpty(source))
      {
        Locations.AddRange(LoadMapObjects(source));
      }

      source = PlayerPrefs.GetString("WorldMapController.data4", string.Empty);
      if (!string.IsNullOrEmpty(source))
      {
        Points.AddRange(LoadMapObjects(source));
      }
    }

    /// <summary>
    /// Each space-separated token is split on '_' into Width and Position.
    /// </summary>
    List<WorldMapObject> LoadMapObjects(string source)
    {
      var locations = new List<WorldMapObject>();
      
      string[] list = source.Split(' ');
      foreach (string obj in list)
      {
        var data = obj.Split('_');
        locations.Add(new WorldMapObject(data));
      }

      return locations;
    }
    
    List<WorldMapSection> LoadMapSections(string source)
    {
      var sections = new List<WorldMapSection>();
      
      string[] list = source.Split(' ');
      foreach (string obj in list)
      {
        var data = obj.Split('_');
        sections.Add(new WorldMapSection(data));
      }

      return sections;
    }
    
    void FillSectionsAndPoints()
    {
      while (Sections.Count < SectionsMaxCount)
      {
        AddSection();
      }

      while (Points.Count < PointsMaxCount)
      {
        AddPoint();
      }
      
      while (Locations.Count < LocationsMaxCount)
      {
        AddLocation();
      }
    }

    /// <summary>
    /// Random.Range(0, 100) returns 0 to 99, and a small section is made when the roll is above
    /// gen. With gen 70 that is 29 of 100 rolls. With gen 100 it never happens, so only one section
    /// narrower than 160 can exist at a time. On an empty strip (top position 0), gen 0 makes a
    /// small section unless the roll is 0.
    /// </summary>
    void AddSection()
    {
      var haveSmall = false;
      var gen = 70;
      foreach (var section in Sections)
      {
        if (section.Width < 160)
        {
          haveSmall = true;
          break;
        }
      }

      if (haveSmall)
      {
        gen = 100;
      }
      
      var topPosition = GetTopSectionPosition();

      if (topPosition == 0)
      {
        gen = 0;
      }

      var newSection = GenerateSection(UnityEngine.Random.Range(0, 100) > gen, topPosition);
      Sections.Add(newSection);
    }
    
    void AddPoint()
    {
      var topPosition = GetTopPointPosition();
      var point = new WorldMapObject(240, topPosition);
      Points.Add(point);
    }
    
    void AddLocation()
    {
      var topPosition = GetTopLocationPosition();
      var point = new WorldMapObject(60, topPosition);
      Locations.Add(point);
    }
    
    /// <summary>
    /// Picks the object with the largest Position (the later one on ties, because of &lt;=) and
    /// returns where it ends. An empty list gives 0.
    /// </summary>
    int GetTopSectionPosition()
    {
      var topPosition = 0;
      var topSize = 0;
      foreach (var section in Sections)
      {
        if (topPosition <= section.Position)
        {
          topPosition = section.Position;
          topSize = section.Width;
        }
      }

      return topPosition + topSize;
    }
    
    int GetTopPointPosition()
    {
      var topPosition = 0;
      var topSize = 0;
      foreach (var point in Points)
      {
        if (topPosition <= point.Position)
        {
          topPosition = point.Position;
          topSize = point.Width;
        }
      }

      return topPosition + topSize;
    }
    
    int GetTopLocationPosition()
    {
      var topPosition = 0;
      var topSize = 0;
      foreach (var loc in Locations)
      {
        if (topPosition <= loc.Position)
        {
          topPosition = loc.Position;
          topSize = loc.Width;
        }
      }

      return topPosition + topSize;
    }
    
    /// <summary>
    /// A small section is 48 wide with both ids 0. A large one is 160 wide, and its background and
    /// station ids are each random from 1 to 7, because the integer Range excludes its upper bound.
    /// </summary>
    WorldMapSection GenerateSection(bool small, int position)
    {
      var bckId = 0;
      var stationId = 0;
      var width = 48;

      if (!small)
      {
        width = 160;
        bckId = UnityEngine.Random.Range(WorldMapSection.MinStationId, WorldMapSection.MaxStationId + 1);
        stationId = UnityEngine.Random.Range(WorldMapSection.MinStationId, WorldMapSection.MaxStationId + 1);
      }

      var section = new WorldMapSection(bckId, stationId, width, position);
      return section;
    }

    /// <summary>
    /// Seeds each strip with one object at or below the visible window's lower edge and aligned to
    /// that strip's grid, then refills to the fixed counts.
    /// </summary>
    void reFillSectionsAndPoints()
    {
      var lowerBound = CurrentPosition - VisibleAreaHalfSize;
      // Integer division truncates toward zero. CurrentPosition 180 gives a lower bound of 60 and
      // a location at 60. CurrentPosition 0 gives -120, so (-180/60)+1 = -2 and the location is at
      // -120.
      int lastPosition = ((lowerBound - 60) / 60) + 1;
      var loc = new WorldMapObject(60, 60 * lastPosition);
      Locations.Add(loc);


      while (Locations.Count < LocationsMaxCount)
      {
        AddLocation();
      }

      if (lowerBound < 240)
      {
        lastPosition = 0;
      }
      else
      {
        // A lower bound of 240 gives ((0)/240)+1 = 1, so the point starts at 240.
        lastPosition = ((lowerBound - 240) / 240) + 1;
      }
      var point = new WorldMapObject(240, 240 * lastPosition);
      Points.Add(point);

      while (Points.Count < PointsMaxCount)
      {
        AddPoint();
      }

      if (lowerBound < 208)
      {
        var section = GenerateSection(true, 0);
        Sections.Add(section);
      }
      else
      {
        // Assumes a layout of one 48-wide small section at 0 followed by 160-wide ones. A lower
        // bound of 240 gives (32/160)+1 = 1, so the position is 48+160 = 208.
        lastPosition = ((lowerBound - 48 - 160) / 160) + 1;
        var section = GenerateSection(false, 48 + 160 * lastPosition);
        Sections.Add(section);
      }

      while (Sections.Count < SectionsMaxCount)
      {
        AddSection();
      }
    }
  }
}
