/*
 * Holds map building blocks. Preset is a grid template whose joint cells mark where it can attach,
 * InsertedPreset is one placed copy with its own joint lists, and AvailablePreset bundles a preset
 * with two joint positions. Parse fills a body from text and leaves joint detection to a later
 * CalculateJoints call, while the Import methods call it themselves. An InsertedPreset round-trips
 * through ToString and the string-array constructor. BattleContentGenerator draws an ambush lineup
 * from raid data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoRo.BusinessLogic
{
    public class AvailablePreset
    {
        public Pair<int, int> InsertJoint;
        public Pair<int, int> PresetJoint;
        public Preset Preset;

        public AvailablePreset(Pair<int, int> insertJoint, Pair<int, int> presetJoint, Preset preset)
        {
            this.InsertJoint = insertJoint;
            this.PresetJoint = presetJoint;
            this.Preset = preset;
        }
    }

    public static class BattleContentGenerator
    {
        /// <summary>
        /// Draws a count between the location's minimum and maximum per room, both inclusive
        /// because Unity's integer Random.Range excludes its maximum, then picks each monster
        /// independently. For example, min 2 and max 4 yield 2, 3 or 4 monsters.
        /// </summary>
        public static List<Monster.MnType> Generate(RaidData data)
        {
            List<Monster.MnType> monsters = new List<Monster.MnType>();

            int num = UnityEngine.Random.Range(data.CurrentLocation.MinMonstersInRoom, data.CurrentLocation.MaxMonstersInRoom + 1);
            for (int i = 0; i < num; i++)
            {
                monsters.Add(DropManager<Monster>.GenerateDrop(data.Monsters).Type);
            }

            return monsters;
        }
    }

    public class InsertedPreset
    {
        public readonly Preset OriginalPreset;

        public Pair<int, int> Position;

        /// <summary>
        /// Per-instance copies of the template's joints, so removing used joints never changes the
        /// shared Preset.
        /// </summary>
        public readonly List<Pair<int, int>> HorizontalJoints;
        public readonly List<Pair<int, int>> VerticalJoints;

        public readonly List<Pair<int, int>> UsedHorizontalJoints;
        public readonly List<Pair<int, int>> UsedVerticalJoints;

        public InsertedPreset(Preset preset, Pair<int, int> pos)
        {
            OriginalPreset = preset;
            Position = pos;

            HorizontalJoints = new List<Pair<int, int>>();
            VerticalJoints = new List<Pair<int, int>>();

            UsedHorizontalJoints = new List<Pair<int, int>>();
            UsedVerticalJoints = new List<Pair<int, int>>();

            foreach (Pair<int, int> joint in OriginalPreset.HorizontalJoints)
            {
                HorizontalJoints.Add(joint.Clone());
            }

            foreach (Pair<int, int> joint in OriginalPreset.VerticalJoints)
            {
                VerticalJoints.Add(joint.Clone());
            }
        }

        /// <summary>
        /// Reads the layout ToString writes: preset id, position X and Y, the used horizontal and
        /// vertical counts, then X Y pairs for the used horizontal joints followed by the vertical
        /// ones. For example, 12 5 7 1 0 3 0 is preset 12 at (5,7) with horizontal joint (3,0)
        /// used. The id must match exactly one preset.
        /// </summary>
        public InsertedPreset(string[] unparsed, List<Preset> presets)
        {
            int offset = 0;

            int id = Convert.ToInt32(unparsed[offset++]);
            OriginalPreset = presets.Single(preset => preset.Id == id);

            Position = new Pair<int, int>(Convert.ToInt32(unparsed[offset++]), Convert.ToInt32(unparsed[offset++]));

            HorizontalJoints = OriginalPreset.HorizontalJoints.Select(joint => joint.Clone()).ToList();
            VerticalJoints = OriginalPreset.VerticalJoints.Select(joint => joint.Clone()).ToList();

            UsedHorizontalJoints = new List<Pair<int, int>>();
            UsedVerticalJoints = new List<Pair<int, int>>();

            int horJointCount = Convert.ToInt32(unparsed[offset++]);
            int vertJointCount = Convert.ToInt32(unparsed[offset++]);

            for (int i = 0; i < horJointCount; i++)
            {
                UsedHorizontalJoints.Add(new Pair<int, int>(Convert.ToInt32(unparsed[offset++]), Convert.ToInt32(unparsed[offset++])));
            }

            for (int i = 0; i < vertJointCount; i++)
            {
                UsedVerticalJoints.Add(new Pair<int, int>(Convert.ToInt32(unparsed[offset++]), Convert.ToInt32(unparsed[offset++])));
            }

            // The used joints are open no more, as in the instance that was saved.
            HorizontalJoints.RemoveAll(joint => UsedHorizontalJoints.Exists(used => used.X == joint.X && used.Y == joint.Y));
            VerticalJoints.RemoveAll(joint => UsedVerticalJoints.Exists(used => used.X == joint.X && used.Y == joint.Y));
        }

        /// <summary>
        /// Counts only the joints still open, not the used ones.
        /// </summary>
        public int TotalJointsCount
        {
            get
            {
                return HorizontalJoints.Count + VerticalJoints.Count;
            }
        }

        public override string ToString()
        {
            string data = OriginalPreset.Id + " " + Position.X + " " + Position.Y + " " + UsedHorizontalJoints.Count + " " + UsedVerticalJoints.Count;

            foreach (Pair<int, int> usedJoint in UsedHorizontalJoints)
            {
                data += " " + usedJoint.X + " " + usedJoint.Y;
            }

            foreach (Pair<int, int> usedJoint in UsedVerticalJoints)
            {
                data += " " + usedJoint.X + " " + usedJoint.Y;
            }

            return data;
        }
    }

    /// <summary>
    /// Body[x, y] holds one code per cell: EmptyCell, JointCell, or a digit parsed from text.
    /// </summary>
    public class Preset
    {
        public const int EmptyCell = 0;
        public const int JointCell = -1;
        public const int CorridorCell = 1;

        public readonly int Id;

        public readonly int Width;
        public readonly int Height;
        public readonly int[,] Body;
        public readonly int Volume;

        public readonly Type PresetType;

        public readonly List<Pair<int, int>> HorizontalJoints;
        public readonly List<Pair<int, int>> VerticalJoints;

        public Preset(int id, int width, int height, Type type, int volume)
        {
            Id = id;

            Width = width;
            Height = height;
            PresetType = type;
            Volume = volume;

            Body = new int[Width, Height];

            HorizontalJoints = new List<Pair<int, int>>();
            VerticalJoints = new List<Pair<int, int>>();
        }

        /// <summary>
        /// A joint cell whose right neighbor is also a joint gives a horizontal joint keyed by the
        /// left cell. Failing that, one with a joint below it gives a vertical joint keyed by the
        /// top cell. Joint cells at (2,0) and (3,0) record only (2,0), provided (4,0) is not a
        /// joint.
        /// </summary>
        public void CalculateJoints()
        {
            HorizontalJoints.Clear();
            VerticalJoints.Clear();

            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    if (Body[i, j] != JointCell) continue;

                    if (i + 1 < Width && Body[i + 1, j] == JointCell)
                    {
                        HorizontalJoints.Add(new Pair<int, int>(i, j));

                    }
                    else if (j + 1 < Height && Body[i, j + 1] == JointCell)
                    {
                        VerticalJoints.Add(new Pair<int, int>(i, j));
                    }
                }
            }
        }

        /// <summary>
        /// Flips rows top to bottom: with Height 4, import row 0 lands in row 3 and row 3 in row 0.
        /// </summary>
        public void ImportAndReverse(int[,] import)
        {
            for (int i = 0; i < Width; i++)
            {
                for (int j = Height - 1; j >= 0; j--)
                {
                    Body[i, Height - j - 1] = import[i, j];
                }
            }

            CalculateJoints();
        }

        /// <summary>
        /// Writes import cell (i, j) to Body (j, i), so the preset must be importHeight wide and
        /// importWidth tall.
        /// </summary>
        public void ImportAndRotateRight(int[,] import, int importWidth, int importHeight)
        {
            for (int i = 0; i < importWidth; i++)
            {
                for (int j = 0; j < importHeight; j++)
                {
                    Body[j, i] = import[i, j];
                }
            }

            CalculateJoints();
        }

        /// <summary>
        /// Writes import cell (i, j) to Body (Width-1-j, i). With Width equal to an importHeight of
        /// 3, import (0,0) lands at (2,0).
        /// </summary>
        public void ImportAndRotateLeft(int[,] import, int importWidth, int importHeight)
        {
            for (int i = 0; i < importWidth; i++)
            {
                for (int j = 0; j < importHeight; j++)
                {
                    Body[Width - j - 1, i] = import[i, j];
                }
            }

            CalculateJoints();
        }

        /// <summary>
        /// Fills row lineId from the first Width characters of line: '.' is empty, '+' is a joint,
        /// and any other character must be a digit or Convert.ToInt32 throws a FormatException.
        /// Joints are not recalculated here.
        /// </summary>
        public void Parse(int lineId, string line)
        {
            for (int i = 0; i < Width; i++)
            {
                if (line[i] == '.')
                    Body[i, lineId] = EmptyCell;
                else if (line[i] == '+')
                    Body[i, lineId] = JointCell;
                else
                    Body[i, lineId] = Convert.ToInt32(line[i].ToString());
            }
        }

        /// <summary>
        /// The whole body as one string, Height rows of Width characters each.
        /// </summary>
        public void Parse(string body)
        {
            // Row j is the slice starting at j * Width; with Width 3, characters 3 to 5 form row
            // 1.
            for (int j = 0; j < Height; j++)
                Parse(j, body.Substring(j * Width, Width));
        }

        public enum Type : byte
        {
            SmallRoom,
            Corridor,
            Hall,
            Count
        }
    }
}
