/*
 * Builds one procedural map per Generate call. A random roll picks one of four room-mix profiles,
 * and the location's room-count bounds and terminal chances go into a Configuration. The shell
 * former then draws the layout, the splitter divides it and the content manager fills rooms. Init
 * must run first, because it creates the splitter and content manager and wires them to the shared
 * shell former and raid data.
 */
namespace AlvoRo.BusinessLogic
{
    public class Map
    {
        public DetailSplitter Splitter { get; private set; }
        public ContentManager Content { get; private set; }

        private RaidData raidData;
        private ShellFormer former;
        private Configuration config;

        /// <summary>
        /// Each Init builds a new Configuration, DetailSplitter and ContentManager. The splitter is
        /// initialised before the content manager, which receives it.
        /// </summary>
        public void Init(ShellFormer shellFormer, RaidData data)
        {
            config = new Configuration();
            Splitter = new DetailSplitter();
            Content = new ContentManager();

            former = shellFormer;
            raidData = data;

            Splitter.Init(former);
            Content.Init(Splitter, data);
        }

        public void Generate()
        {
            // The order matters: the configuration is filled first because ShellFormer.Generate
            // throws on a configuration that isn't fully set. Then the layout is drawn, split, and
            // its rooms filled.
            PrepareConfiguration();

            former.Generate(config);
            Splitter.Split();

            Content.FillRooms(config);
        }

        private void PrepareConfiguration()
        {
            // The roll covers 0..100, which is 101 values. The ranges below pick exactly one
            // profile: 0–74 smaller (75 values), 75–89 equal (15), 90–94 bigger (5) and 95–100
            // ugly (6).
            int roomsRandom = UnityEngine.Random.Range(0, 101);

            // Each terminal roll is 1..100, and a terminal is enabled when the roll is at or below
            // the location chance. A chance of 30 enables it on rolls 1–30, a chance of 0 never
            // enables it and 100 always does.
            int ammoTerminalChance = UnityEngine.Random.Range(1, 101);
            int healTerminalChance = UnityEngine.Random.Range(1, 101);

            bool needSmaller = roomsRandom < 75;
            bool equal = roomsRandom >= 75 && roomsRandom < 90;
            bool needBigger = roomsRandom >= 90 && roomsRandom < 95;
            bool needUgly = roomsRandom >= 95;

            config.SetVolumeLimit(raidData.CurrentLocation.MinRooms, raidData.CurrentLocation.MaxRooms);
            config.SetTerminals(ammoTerminalChance <= raidData.CurrentLocation.AmmoTerminalChance, healTerminalChance <= raidData.CurrentLocation.HealTerminalChance);

            if (needSmaller)
            {
                // Limitations cap how many presets of each type ShellFormer may place. Rates are
                // the weights it uses when picking among fitting candidates.
                config.SetUsageLimitation(Preset.Type.SmallRoom, 99).SetUsageLimitation(Preset.Type.Corridor, 4).SetUsageLimitation(Preset.Type.Hall, 3);
                config.SetUsageRate(Preset.Type.SmallRoom, 85).SetUsageRate(Preset.Type.Corridor, 20).SetUsageRate(Preset.Type.Hall, 10);
            }

            if (equal)
            {
                config.SetUsageLimitation(Preset.Type.SmallRoom, 99).SetUsageLimitation(Preset.Type.Corridor, 4).SetUsageLimitation(Preset.Type.Hall, 6);
                config.SetUsageRate(Preset.Type.SmallRoom, 70).SetUsageRate(Preset.Type.Corridor, 30).SetUsageRate(Preset.Type.Hall, 35);
            }

            if (needBigger)
            {
                config.SetUsageLimitation(Preset.Type.SmallRoom, 99).SetUsageLimitation(Preset.Type.Corridor, 4).SetUsageLimitation(Preset.Type.Hall, 8);
                config.SetUsageRate(Preset.Type.SmallRoom, 70).SetUsageRate(Preset.Type.Corridor, 30).SetUsageRate(Preset.Type.Hall, 60);
            }

            if (needUgly)
            {
                config.SetUsageLimitation(Preset.Type.SmallRoom, 99).SetUsageLimitation(Preset.Type.Corridor, 8).SetUsageLimitation(Preset.Type.Hall, 3);
                config.SetUsageRate(Preset.Type.SmallRoom, 60).SetUsageRate(Preset.Type.Corridor, 50).SetUsageRate(Preset.Type.Hall, 25);
            }
        }
    }
}
