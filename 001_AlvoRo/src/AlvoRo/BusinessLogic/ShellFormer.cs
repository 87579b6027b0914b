/*
 * Grows a room layout on a 100×100 integer grid by chaining presets through their joints. Each
 * JSON preset is loaded once, at construction, in four orientations. Generate clears the grid,
 * picks a target volume, stamps the first preset at (50,50), then repeatedly takes a random placed
 * preset and attaches a fitting candidate to one of its open joints. Candidates are weighted by
 * type rate and capped by type usage. Growth stops at the target volume or when the iteration
 * budget runs out, and leftover -1 cells are then cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
    public class ShellFormer : Singleton<ShellFormer>
    {
        public const int CanvasWidth = 100;
        public const int CanvasHeight = 100;
        /// <summary>
        /// The grid is indexed [x, y] with preset body values. Zero is empty, -1 marks an open
        /// joint slot that a placement may cover, and 1 is written where two presets connect.
        /// </summary>
        public readonly int[,] Canvas;

        private Configuration Config;

        /// <summary>
        /// MapPresets holds every orientation, four entries per JSON preset in file order.
        /// </summary>
        private List<Preset> MapPresets;
        /// <summary>
        /// InsertedPresets lists the placed presets with their positions and serves as the pool of
        /// hosts. PresetUsages counts placements per type for the usage caps.
        /// </summary>
        private List<InsertedPreset> InsertedPresets;
        private Dictionary<Preset.Type, int> PresetUsages;

        private int MaxVolume;

        public ShellFormer()
        {
            MapPresets = new List<Preset>();
            InsertedPresets = new List<InsertedPreset>();

            Canvas = new int[CanvasWidth, CanvasHeight];

            PresetUsages = new Dictionary<Preset.Type, int>();

            LoadPresets();
        }

        public void Init()
        {

        }

        /// <summary>
        /// Sums each placed preset's declared Volume, not its cell count. It is recomputed on every
        /// read.
        /// </summary>
        private int TotalInsertedPresetsVolume
        {
            get
            {
                int ret = 0;
                foreach (InsertedPreset one in InsertedPresets)
                    ret += one.OriginalPreset.Volume;
                return ret;
            }
        }

        public void Generate(Configuration config)
        {
            SetConfig(config);
            PrepareForGeneration();

            //First preset put as normal
            ApplyPreset(new Pair<int, int>(50, 50), MapPresets[0]);

            //multiply the iterations to make sure we generate at least of volume.
            int iterations = MaxVolume * 3;
            // With a MaxVolume of 20 there are 60 attempts. An attempt whose host has no fitting
            // candidate still uses up budget, so the map can end below MaxVolume.
            while (iterations > 0 && TotalInsertedPresetsVolume < MaxVolume)
            {
                MainCircle(InsertedPresets[UnityEngine.Random.Range(0, InsertedPresets.Count)]);
                iterations--;
            }

            RemoveUnusedJoints();
        }
        
        private void SetConfig(Configuration config)
        {
            Config = config;
            if (!Config.IsCorrectlyConfiguried)
                throw new Exception("Map Configuration wasnt well configurated!");
        }

        private void PrepareForGeneration()
        {
            for (int i = 0; i < CanvasHeight; i++)
                for (int j = 0; j < CanvasWidth; j++)
                    Canvas[j, i] = 0;

            InsertedPresets.Clear();
            PresetUsages.Clear();

            // The integer Random.Range excludes its maximum, so the +1 makes the upper limit
            // reachable: limits (10,15) give 10..15.
            MaxVolume = UnityEngine.Random.Range(Config.volumeLimit.X, Config.volumeLimit.Y + 1);
        }

        /// <summary>
        /// Candidates are every combination of a host open joint, a preset with joints of the same
        /// direction, and one of that preset's joints. The preset's type must be under its cap, its
        /// volume must still fit, and its body must fit the grid.
        /// </summary>
        private void MainCircle(InsertedPreset insertedPreset)
        {
            List<AvailablePreset> horizontalInsert = new List<AvailablePreset>();
            List<AvailablePreset> verticalInsert = new List<AvailablePreset>();

            int totalVolume = TotalInsertedPresetsVolume;

            foreach (Pair<int, int> isOpenJoint in insertedPreset.HorizontalJoints)
                foreach (Preset preset in MapPresets)
                    if (preset.HorizontalJoints.Count > 0 && CanUsePresetType(preset.PresetType) && totalVolume + preset.Volume <= MaxVolume)
                        foreach (Pair<int, int> joint in preset.HorizontalJoints)
                            if (CanApplyPreset(insertedPreset, preset, isOpenJoint, joint))
                                horizontalInsert.Add(new AvailablePreset(isOpenJoint, joint, preset));

            foreach (Pair<int, int> isOpenJoint in insertedPreset.VerticalJoints)
                foreach (Preset preset in MapPresets)
                    if (preset.VerticalJoints.Count > 0 && CanUsePresetType(preset.PresetType) && totalVolume + preset.Volume <= MaxVolume)
                        foreach (Pair<int, int> joint in preset.VerticalJoints)
                            if (CanApplyPreset(insertedPreset, preset, isOpenJoint, joint))
                                verticalInsert.Add(new AvailablePreset(isOpenJoint, joint, preset));

            if (horizontalInsert.Count == 0 && verticalInsert.Count == 0)
                return;

            AvailablePreset chooosenPreset;

            bool isVerticalEmpty = verticalInsert.Count == 0;
            bool isHorizontalEmpty = horizontalInsert.Count == 0;

            // When both directions have candidates, a roll of 51..99 (49 of 100 values) picks
            // vertical. Otherwise horizontal is used.
            if (isVerticalEmpty == false && isHorizontalEmpty == false)
                isHorizontalEmpty |= UnityEngine.Random.Range(0, 100) > 50;

            if (isHorizontalEmpty)
            {
                chooosenPreset = GetAvailablePreset(verticalInsert);

                // The joint moves from the host's open list to its used list, so it is not offered
                // again.
                insertedPreset.VerticalJoints.Remove(chooosenPreset.InsertJoint);
                insertedPreset.UsedVerticalJoints.Add(chooosenPreset.InsertJoint);
            }
            else
            {
                chooosenPreset = GetAvailablePreset(horizontalInsert);

                insertedPreset.HorizontalJoints.Remove(chooosenPreset.InsertJoint);
                insertedPreset.UsedHorizontalJoints.Add(chooosenPreset.InsertJoint);
            }

            // The new preset is placed so its joint lands on the host's joint cell. A host at
            // (40,50) with joint (5,2) and a preset joint of (0,2) puts the preset at (45,50), and
            // ApplyJoint then marks (45,52).
            int x = insertedPreset.Position.X + chooosenPreset.InsertJoint.X - chooosenPreset.PresetJoint.X;
            int y = insertedPreset.Position.Y + chooosenPreset.InsertJoint.Y - chooosenPreset.PresetJoint.Y;

            ApplyPreset(new Pair<int, int>(x, y), chooosenPreset.Preset);
            ApplyJoint(new Pair<int, int>(insertedPreset.Position.X + chooosenPreset.InsertJoint.X, insertedPreset.Position.Y + chooosenPreset.InsertJoint.Y));
        }
        
        /// <summary>
        /// The outer index offsets X and the inner one offsets Y, so Body is read as [x, y]. Zero
        /// cells are skipped so existing content stays, and clamping keeps writes inside the grid.
        /// When register is false the preset is stamped without being counted or becoming a host.
        /// </summary>
        private void ApplyPreset(Pair<int, int> startPos, Preset mapPreset, bool register = true)
        {
            for (int y = 0; y < mapPreset.Width; y++)
            {
                for (int x = 0; x < mapPreset.Height; x++)
                {
                    int mX = Mathf.Clamp(startPos.X + y, 0, CanvasWidth - 1);
                    int mY = Mathf.Clamp(startPos.Y + x, 0, CanvasHeight - 1);

                    if (mapPreset.Body[y, x] == 0)
                        continue;

                    Canvas[mX, mY] = mapPreset.Body[y, x];
                }
            }

            if (!register)
                return;

            if (!PresetUsages.ContainsKey(mapPreset.PresetType))
                PresetUsages.Add(mapPreset.PresetType, 1);
            else
                PresetUsages[mapPreset.PresetType]++;

            InsertedPresets.Add(new InsertedPreset(mapPreset, startPos));
        }

        private void ApplyJoint(Pair<int, int> jointPosition)
        {
            Canvas[jointPosition.X, jointPosition.Y] = 1;//adding join

            //preparing for future generation place
            if (Canvas[jointPosition.X + 1, jointPosition.Y] == -1)
                Canvas[jointPosition.X + 1, jointPosition.Y] = 1;
            if (Canvas[jointPosition.X, jointPosition.Y + 1] == -1)
                Canvas[jointPosition.X, jointPosition.Y + 1] = 1;
        }

        /// <summary>
        /// Joints that never received a neighbour still hold -1 and are reset to empty.
        /// </summary>
        private void RemoveUnusedJoints()
        {
            for (int i = 0; i < CanvasHeight; i++)
                for (int j = 0; j < CanvasWidth; j++)
                    if (Canvas[j, i] == -1)
                        Canvas[j, i] = 0;
        }

        /// <summary>
        /// Each candidate is passed to DropManager with its type's configured rate as the float
        /// paired with it.
        /// </summary>
        private AvailablePreset GetAvailablePreset(List<AvailablePreset> presets)
        {
            List<Pair<float, AvailablePreset>> drops = new List<Pair<float, AvailablePreset>>();

            foreach (AvailablePreset one in presets)
                drops.Add(new Pair<float, AvailablePreset>(Config.presetUsageRates[one.Preset.PresetType], one));

            return DropManager<AvailablePreset>.GenerateDrop(drops);
        }
        
        /// <summary>
        /// A type is blocked only once its count equals its limit exactly, and a type never placed
        /// is always allowed. A limit of 4 permits four placements.
        /// </summary>
        private bool CanUsePresetType(Preset.Type presetType)
        {
            return !(PresetUsages.ContainsKey(presetType) && PresetUsages[presetType] == Config.presetUsageLimitations[presetType]);
        }

        /// <summary>
        /// A candidate fits when each of its non-empty cells lands on an empty cell or an open
        /// joint slot. Indices are not clamped here, so a placement running off the grid does
        /// not fit.
        /// </summary>
        private bool CanApplyPreset(InsertedPreset insertedPreset, Preset preset, Pair<int, int> insertedJoint, Pair<int, int> presetJoint)
        {
            for (int y = 0; y < preset.Width; y++)
            {
                for (int x = 0; x < preset.Height; x++)
                {
                    if (preset.Body[y, x] == 0)
                        continue;

                    // This is the same offset formula MainCircle uses to place the preset, so the
                    // check and the stamp cover the same cells.
                    int mX = insertedPreset.Position.X + insertedJoint.X - presetJoint.X + y;
                    int mY = insertedPreset.Position.Y + insertedJoint.Y - presetJoint.Y + x;

                    if (mX < 0 || mX >= CanvasWidth || mY < 0 || mY >= CanvasHeight)
                        return false;

                    if (Canvas[mX, mY] != 0 && Canvas[mX, mY] != -1)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the 2×2 block at X-1..X, Y-1..Y and returns true only if every cell there is
        /// empty or an open slot.
        /// </summary>
        private bool IsPostionFreeForApply(Pair<int, int> position)
        {
            for (int x = position.X - 1; x <= position.X; x++)
            {
                for (int y = position.Y - 1; y <= position.Y; y++)
                {
                    if (Canvas[x, y] != 0 && Canvas[x, y] != -1)
                        return false;
                }
            }

            return true;
        }

        private void LoadPresets()
        {
            TextAsset file = Resources.Load("mapPresets") as TextAsset;
            // A missing resource is logged and leaves MapPresets empty.
            if (file == null)
            {
                Debug.LogError("LOAD FROM RESOURCES ERROR: Cannot open mapPresets");
                return;
            }

            SimpleJSON.JSONNode roomsOptions = SimpleJSON.JSON.Parse(file.text);
            SimpleJSON.JSONArray presets = roomsOptions["Presets"].AsArray;

            foreach (SimpleJSON.JSONNode cur in presets.Childs)
            {
                Preset.Type type = Preset.Type.SmallRoom;

                // Unknown type strings keep the SmallRoom default.
                switch ((string)cur["Type"].Value)
                {
                    case "HALL": type = Preset.Type.Hall; break;
                    case "SMALL_ROOM": type = Preset.Type.SmallRoom; break;
                    case "CORRIDOR": type = Preset.Type.Corridor; break;
                }

                int id1 = cur["Id"].AsInt;
                int volume = cur["Volume"].AsInt;

                Preset m0 = new Preset(id1, cur["Width"].AsInt, cur["Height"].AsInt, type, volume);
                // Variants take ids id+1..id+3, so file ids closer than 4 apart would produce
                // shared ids. The rotated variants m2 and m3 swap width and height, while the
                // reversed variant m1 keeps them.
                Preset m1 = new Preset(id1 + 1, m0.Width, m0.Height, type, volume);
                Preset m2 = new Preset(id1 + 2, m0.Height, m0.Width, type, volume);
                Preset m3 = new Preset(id1 + 3, m0.Height, m0.Width, type, volume);

                m0.Parse((string)cur["Body"]);
                m0.CalculateJoints();
                m1.ImportAndReverse(m0.Body);
                m2.ImportAndRotateLeft(m0.Body, m0.Width, m0.Height);
                m3.ImportAndRotateRight(m0.Body, m0.Width, m0.Height);

                MapPresets.Add(m0);
                MapPresets.Add(m1);
                MapPresets.Add(m2);
                MapPresets.Add(m3);
            }
        }
    }
}
