/*
 * Turns the rooms reported by the splitter into raid content: a start, a finish, optional ammo and
 * heal terminals, then a random ambush, box, item or corpse for each remaining room. While the
 * splitter runs, OnRoomCreated sorts each reported object into lists by kind and link count. Init
 * must therefore be wired up before the split, and FillRooms called after it. FillRooms draws from
 * those lists in a fixed order and removes each id once it is used, so a room is not handed out
 * twice. Every placement raises OnContentAdded; ambush rooms also report their monster count and
 * whether any monster is a quest target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
    public class ContentManager
    {
        private DetailSplitter splitter;
        private List<Content> content;

        /// <summary>
        /// Monster lineup per ambush room id. An entry is added together with each Ambush content,
        /// so only ambush rooms have keys.
        /// </summary>
        private Dictionary<int, List<Monster.MnType>> battleContent;

        /// <summary>
        /// Rooms with exactly one link. Rooms with more than one link go to typicalRooms, and rooms
        /// with no links are kept in neither list.
        /// </summary>
        private List<int> singleRooms;
        private List<int> typicalRooms;

        /// <summary>
        /// Halls and romb halls with one link. Every other link count, zero included, lands in
        /// typicalHalls.
        /// </summary>
        private List<int> singleHalls;
        private List<int> typicalHalls;

        /// <summary>
        /// Holds only InnerRoom ids at first. UniteRoomsInCorridors later appends every room and
        /// hall left over, and from then on this is the pool that terminals and the random fill
        /// draw from.
        /// </summary>
        private List<int> corridors;

        /// <summary>
        /// Set by CreateStart and read by GetFarestSingleRoomOrHall as the origin for distances, so
        /// the start must be placed first.
        /// </summary>
        private int startRoomId;
        private RaidData raidData;

        public event Action<int, Content.CnType, string> OnContentAdded = delegate { };
        public event Action<int, int, bool> OnRoomMonsterCountChanged = delegate { };
        public event Action<int, Content.CnType, string> OnContentChanged = delegate { };

        public ContentManager()
        {
            content = new List<Content>();

            battleContent = new Dictionary<int, List<Monster.MnType>>();

            singleRooms = new List<int>();
            typicalRooms = new List<int>();

            singleHalls = new List<int>();
            typicalHalls = new List<int>();

            corridors = new List<int>();
        }

        /// <summary>
        /// Subscribes to the splitter's room events. This has to run before the splitter's Split
        /// call, or the room lists stay empty.
        /// </summary>
        public void Init(DetailSplitter nSplitter, RaidData data)
        {
            splitter = nSplitter;
            raidData = data;
            splitter.OnRoomCreated += OnRoomCreated;
        }

        /// <summary>
        /// Resets the start id and every list; the splitter subscription made in Init is left in
        /// place.
        /// </summary>
        public void PrepareForNextUse()
        {
            startRoomId = 0;
            content.Clear();

            battleContent.Clear();

            singleRooms.Clear();
            typicalRooms.Clear();

            singleHalls.Clear();
            typicalHalls.Clear();

            corridors.Clear();
        }

        public void FillRooms(Configuration config)
        {
            // Order matters here: the start is picked first, the finish is measured from it, and
            // only the rooms left after both are merged into the pool for terminals and the fill.
            CreateStart();
            CreateFinish();
            UniteRoomsInCorridors();

            // Terminals take their rooms before the random fill, so they are never overwritten.
            if (config.NeedAmmoTerminal)
                CreateTerminal(Content.CnType.AmmoTerminal, Singleton<AmmoTerminalData>.Instance.AmmoCosts.Keys.ElementAt(UnityEngine.Random.Range(0, Singleton<AmmoTerminalData>.Instance.AmmoCosts.Count)).ToString());
            // The heal terminal carries an empty id, while the ammo terminal above carries a
            // randomly chosen key of the ammo cost table, turned into a string.
            if (config.NeedHealTerminal)
                CreateTerminal(Content.CnType.HealTerminal, string.Empty);

            FillTypicalRooms();
            // Counts every placed content, including the start, finish and terminals; rooms the
            // fill left without content are not counted.
            raidData.IncreaseRoomCount(content.Count);
        }

        /// <summary>
        /// Redraws the label of every ambush room left, since a kill quest may have changed which
        /// monsters are quest targets.
        /// </summary>
        public void UpdateAmubshRoomLabels()
        {
            // Each ambush content got its battleContent entry at the same moment in
            // FillTypicalRooms, so the lookup holds for every room this loop visits.
            foreach (Content c in content.Where(c => c.Type == Content.CnType.Ambush))
                OnRoomMonsterCountChanged(c.RoomId, battleContent[c.RoomId].Count, battleContent[c.RoomId].Any(m => Singleton<Quests>.Instance.IsQuestMonster(m)));
        }

        /// <summary>
        /// Puts the terminal in a random room from the pool and removes that id, so the fill does
        /// not reuse the room.
        /// </summary>
        private void CreateTerminal(Content.CnType type, string contentId)
        {
            // With no room left for it the terminal is skipped.
            if (corridors.Count == 0)
                return;

            int id = corridors[UnityEngine.Random.Range(0, corridors.Count)];
            corridors.Remove(id);

            content.Add(new Content(id, type, contentId));
            OnContentAdded(id, type, contentId);
        }

        /// <summary>
        /// Returns null for a room with no content, for example one the random fill skipped.
        /// </summary>
        public Content GetContent(int id)
        {
            return content.SingleOrDefault(c => c.RoomId == id);
        }

        /// <summary>
        /// Only ambush rooms have an entry; any other id throws KeyNotFoundException.
        /// </summary>
        public List<Monster.MnType> GetBattleContent(int id)
        {
            return battleContent[id];
        }

        /// <summary>
        /// Rewrites existing content as a random item drawn from the location's map items, then
        /// announces the new type and id through OnContentChanged. The room must already have
        /// content.
        /// </summary>
        public void MakeRoomItem(int id)
        {
            Content toMake = GetContent(id);

            IngameItem.ItType drop = DropManager<IngameItem.ItType>.GenerateDrop(raidData.CurrentLocation.ItemsOnMap);
            toMake.MakeItem(drop.ToString());

            OnContentChanged(toMake.RoomId, toMake.Type, toMake.ContentId);
        }

        public void MakeRoomEmpty(int id)
        {
            Content toMake = GetContent(id);
            toMake.MakeEmpty();

            OnContentChanged(toMake.RoomId, toMake.Type, toMake.ContentId);
        }

        /// <summary>
        /// Sorts each object from the splitter by type and link count; wide corridors and junctions
        /// match no branch and are dropped. For example, a Room with 3 links goes to typicalRooms
        /// and a Hall with 1 link goes to singleHalls.
        /// </summary>
        private void OnRoomCreated(int id, ExplorableType type, int linksCount)
        {
            if (type == ExplorableType.Room && linksCount == 1)
            {
                singleRooms.Add(id);
            }

            if (type == ExplorableType.Room && linksCount > 1)
            {
                typicalRooms.Add(id);
            }

            if (type == ExplorableType.InnerRoom)
            {
                corridors.Add(id);
            }

            if (type == ExplorableType.RombHall || type == ExplorableType.Hall)
            {
                if (linksCount == 1)
                    singleHalls.Add(id);
                else
                    typicalHalls.Add(id);
            }
        }

        /// <summary>
        /// Takes the room or hall farthest from the start, then strikes its id from every list so
        /// nothing else is placed there.
        /// </summary>
        private void CreateFinish()
        {
            int finishId = GetFarestSingleRoomOrHall();

            singleHalls.Remove(finishId);
            typicalHalls.Remove(finishId);
            typicalRooms.Remove(finishId);
            singleRooms.Remove(finishId);
            corridors.Remove(finishId);

            content.Add(new Content(finishId, Content.CnType.Finish, string.Empty));
            OnContentAdded(finishId, Content.CnType.Finish, string.Empty);
        }

        /// <summary>
        /// Prefers a room with several links and falls back to a single-link room only when there
        /// are none.
        /// </summary>
        private void CreateStart()
        {
            int id = typicalRooms.Count == 0 ? 
                singleRooms[UnityEngine.Random.Range(0, singleRooms.Count)] :
                typicalRooms[UnityEngine.Random.Range(0, typicalRooms.Count)];

            typicalRooms.Remove(id);
            singleRooms.Remove(id);

            startRoomId = id;
            content.Add(new Content(id, Content.CnType.Start, string.Empty));
            OnContentAdded(id, Content.CnType.Start, string.Empty);
        }

        /// <summary>
        /// After this the pool holds the inner rooms plus every room and hall not taken by the
        /// start or the finish.
        /// </summary>
        private void UniteRoomsInCorridors()
        {
            corridors.AddRange(typicalRooms);
            corridors.AddRange(singleRooms);

            corridors.AddRange(typicalHalls);
            corridors.AddRange(singleHalls);
        }

        private void FillTypicalRooms()
        {
            // A room whose draw matches no case is skipped and keeps no content.
            foreach (int id in corridors)
            {
                // This local hides the field, so the content list is reached through this.content
                // below. The Carnage event fills every room with monsters, the Boxes event with
                // boxes.
                string content = raidData.CurrentMapEvent == MapEvent.Carnage ? "monsters" :
                    raidData.CurrentMapEvent == MapEvent.Boxes ? "boxes" :
                    DropManager<string>.GenerateDrop(raidData.CurrentLocation.Content);
                switch (content)
                {
                    case "monsters":
                        // specid names one monster chosen at random from the lineup, lowercased.
                        List<Monster.MnType> drop = BattleContentGenerator.Generate(raidData);
                        string specid = drop[UnityEngine.Random.Range(0, drop.Count)].ToString().ToLower();

                        int monsterSpawned = drop.Count;

                        battleContent.Add(id, drop);
                        raidData.IncreaseMonsterCount(monsterSpawned);

                        this.content.Add(new Content(id, Content.CnType.Ambush, specid));
                        OnContentAdded(id, Content.CnType.Ambush, specid);
                        OnRoomMonsterCountChanged(id, monsterSpawned, drop.Any(m => Singleton<Quests>.Instance.IsQuestMonster(m)));
                        break;
                    case "boxes":
                        this.content.Add(new Content(id, Content.CnType.Box, "box2"));
                        OnContentAdded(id, Content.CnType.Box, "box2");
                        break;
                    case "items":
                        string itemid = DropManager<IngameItem.ItType>.GenerateDrop(raidData.CurrentLocation.ItemsOnMap).ToString();

                        this.content.Add(new Content(id, Content.CnType.Item, itemid));
                        OnContentAdded(id, Content.CnType.Item, itemid);
                        break;
                    case "corpses":
                        // Unity's integer Random.Range excludes its maximum, so this yields
                        // corpse1 through corpse7.
                        string corpseid = "corpse" + UnityEngine.Random.Range(1, 8);

                        this.content.Add(new Content(id, Content.CnType.Corpse, corpseid));
                        OnContentAdded(id, Content.CnType.Corpse, corpseid);
                        break;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Picks, among single-link rooms and halls, the one whose position is farthest from the
        /// start. maxDistance starts at 0 and the test is &gt;=, so any candidate sets id and ties
        /// go to the later one; distances 5, 9, 9 pick the third. With no candidates it falls back
        /// to a random typical room, or else to a random pool entry.
        /// </summary>
        private int GetFarestSingleRoomOrHall()
        {
            List<int> farestCandidates = new List<int>();

            int id = -1;
            float maxDistance = 0;

            farestCandidates.AddRange(singleRooms);
            farestCandidates.AddRange(singleHalls);

            foreach (int candidateId in farestCandidates)
            {
                float distance = splitter.GetDistanceBetweenRooms(startRoomId, candidateId);
                if (distance >= maxDistance)
                {
                    maxDistance = distance;
                    id = candidateId;
                }
            }

            if (id == -1)
                return typicalRooms.Count > 0 ?
                    typicalRooms[UnityEngine.Random.Range(0, typicalRooms.Count)] : 
                    corridors[UnityEngine.Random.Range(0, corridors.Count)];
            
            return id;
        }
    }
}
