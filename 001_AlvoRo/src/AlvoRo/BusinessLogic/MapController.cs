using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
    /// <summary>
    /// Links the map model and its viewer. It turns room presses into battles, pickups and terminal
    /// use, and it tracks how many hits each box has left.
    /// </summary>
    public class MapController
    {
        /// <summary>
        /// Information about a raid, which is about to start.
        /// </summary>
        private RaidData raidData;

        /// <summary>
        /// The map model of the game.
        /// </summary>
        private Map Model;

        /// <summary>
        /// The map viewer of the game.
        /// </summary>
        private AlvoRo.Client.MapViewer Viewer;

        /// <summary>
        /// The capacity of a box, which has content of type Box.
        /// A key of a dictionary is a room ID.
        /// The value of a dictionary is a remaining number of attacks to open a box (2 initially). 
        /// </summary>
        private Dictionary<int, int> boxCapacityInfo;

        /// <summary>
        /// The IngameItem Type that the player has just selected at Ammo Terminal.
        /// </summary>
        private IngameItem.ItType terminalAmmo;

        /// <summary>
        /// The ID of last visited room with a Terminal.
        /// </summary>
        private int lastTerminalRoomId = 0;

        /// <summary>
        /// The ID of last visited room with an Ambush.
        /// </summary>
        private int lastAmbushRoomId = 0;

        /// <summary>
        /// An event, that occurs when the user presses a room with an Ambush.
        /// The method, passed to this event, starts battle.
        /// </summary>
        public event Action<int, List<Monster.MnType>> OnBattleStarted = (a, b) => {};

        /// <summary>
        /// An event, that occurs when the user presses a room with a Boss.
        /// The method, passed to this event, starts battle against a Boss.
        /// </summary>
        public event Action<string> OnBossBattleStarted = (a) => {};

        /// <summary>
        /// An event, that occurs when player earns an item.
        /// </summary>
        public event Action<int, IngameItem.ItType> OnItemGained = (a, b) => {};

        /// <summary>
        /// An event, that occurs when a user presses a room with a Corpse.
        /// </summary>
        public event Action<int> OnCorpseSearched = (a) => {};

        /// <summary>
        /// An event, that occurs when a user presses a room with a Box.
        /// </summary>
        public event Action<int, string> OnBoxAttacked = (a, b) => {};

        /// <summary>
        /// An event, that occurs when a user passes the map.
        /// </summary>
        public event Action OnMapFinished = () => {};

        /// <summary>
        /// Initializes a new instance of the <see cref="MapController"/> class.
        /// </summary>
        public MapController(RaidData data)
        {
            this.raidData = data;

            this.Model = new Map();

            this.boxCapacityInfo = new Dictionary<int, int>();

            // The model must exist before Init, because the viewer is built from its Splitter and
            // Content.
            this.Model.Init(Singleton<ShellFormer>.Instance, data);
        }

        /// <summary>
        /// Initialize this map controller.
        /// </summary>
        public void Init(AlvoRo.Client.MapViewer viewer)
        {
            this.Viewer = viewer;

            this.Viewer.Init(Model.Splitter, Model.Content, this.raidData);

            // Subscribe the controller's event listeners for the events, that are
            // fired from the map viewer.
            //
            this.Viewer.OnRoomPressed += this.OnRoomPressed;
            this.Viewer.OnTerminalClosed += this.OnTerminalClosed;
            this.OnCorpseSearched += this.Viewer.OnCorpseSearched;
            this.OnBoxAttacked += this.Viewer.OnBoxAttacked;
            this.OnItemGained += this.Viewer.OnItemGained;

            // Subscribe the controller's event listener for the events, that are
            // fired from the content model.
            //
            Model.Content.OnContentAdded += this.OnContentAdded;
        }

        /// <summary>
        /// Actually shows the map of the raid.
        /// </summary>
        public void ShowMap()
        {
            this.Model.Generate();
            // The health and poison bars are set from the avatar whenever the map is shown.
            this.Viewer.OnPlayerHealthUpdated(this.raidData.CurrentAvatar.CurrentHealth,
                this.raidData.CurrentAvatar.MaxHealth);
            this.Viewer.OnPlayerPoisonLevelChanged(raidData.CurrentAvatar.ToxicLevel,
                raidData.CurrentAvatar.MaxHealth);
        }

        /// <summary>
        /// Call this after the battle from the last ambush room is won. It clears that room, opens
        /// its neighbours and refreshes the health and poison display.
        /// </summary>
        public void CompleteLastAmbushRoom()
        {
            this.Model.Content.MakeRoomEmpty(lastAmbushRoomId);
            this.Model.Splitter.OpenNearby(lastAmbushRoomId); // Open the last ambush room.
            Model.Content.UpdateAmubshRoomLabels();

            Viewer.OnPlayerHealthUpdated(raidData.CurrentAvatar.CurrentHealth, raidData.CurrentAvatar.MaxHealth);
            Viewer.OnPlayerPoisonLevelChanged(raidData.CurrentAvatar.ToxicLevel, raidData.CurrentAvatar.MaxHealth);
        }

        private void OnContentAdded(int roomId, Content.CnType type, string contentId)
        {
            // The start room is opened as soon as its content is placed, so it is the first room
            // the player can press.
            if(type == Content.CnType.Start) {
                this.Model.Splitter.Open(roomId);
            }

            if (type == Content.CnType.Box)
            {
                // A value '2' means that a box can be attacked two times.
                //
                this.boxCapacityInfo.Add(roomId, 2);
            }
        }

        private void OnTerminalClosed(bool wasUsed)
        {
            Content envokedContent = this.Model.Content.GetContent(lastTerminalRoomId);
          
            // An unused terminal keeps its content, so the room can be pressed again later. Its
            // neighbours still open either way.
            if (wasUsed) {
                // If we used a terminal, remove the room content (a module).
                if (envokedContent.Type == Content.CnType.HealTerminal)
                {
                    raidData.CurrentAvatar.IncreaseHealth(raidData.CurrentAvatar.MaxHealth);
                    raidData.CurrentAvatar.RestoreToxicLevel();

                    Viewer.OnPlayerHealthUpdated(raidData.CurrentAvatar.CurrentHealth,
                        raidData.CurrentAvatar.MaxHealth);
                    Viewer.OnPlayerPoisonLevelChanged(raidData.CurrentAvatar.ToxicLevel,
                        raidData.CurrentAvatar.MaxHealth);

                    // The cost is paid only when the terminal was actually used.
                    Singleton<Credits>.Instance.Value -= Singleton<GlobalParamsManager>.Instance.HealTerminalCost;

                    this.OnItemGained(lastTerminalRoomId, IngameItem.ItType.Medkit);
                }
                if (envokedContent.Type == Content.CnType.AmmoTerminal)
                {
                    // First throws if no catalogue item has the selected type.
                    IngameItem item = Singleton<Items>.Instance.GetAll().First(i => i.Type == terminalAmmo);

                    Singleton<GlobalInventory>.Instance.AddAmmo(item.GetAmmoType(),
                        Singleton<AmmoTerminalData>.Instance.AmmoValues[terminalAmmo]);
                    Singleton<Credits>.Instance.Value -= Singleton<AmmoTerminalData>.Instance.AmmoCosts[terminalAmmo];

                    this.OnItemGained(lastTerminalRoomId, terminalAmmo);
                }
                raidData.IncreaseRoomsExplored();
                Model.Content.MakeRoomEmpty(lastTerminalRoomId);
            }

            this.Model.Splitter.OpenNearby(lastTerminalRoomId);
        }

        /// <summary>
        /// A method, that is invoked when a user presses a room.
        /// </summary>
        /// <param name="roomId">The ID of a room, that has been pressed.</param>
        private void OnRoomPressed(int roomId)
        {
            Content content = this.Model.Content.GetContent(roomId);

            // A room with no content ignores the press.
            if (content == null)
            {
                return;
            }

            switch (content.Type)
            {
                case Content.CnType.Start:
                    this.Model.Content.MakeRoomEmpty(roomId);
                    this.Model.Splitter.OpenNearby(roomId);
                    raidData.IncreaseRoomsExplored();
                    break;
                case Content.CnType.Empty:
                    this.Model.Splitter.OpenNearby(roomId);
                    raidData.IncreaseRoomsExplored();
                    break;
                // No neighbours are opened here, because reaching the finish ends the map.
                case Content.CnType.Finish:
                    raidData.IncreaseRoomsExplored();
                    this.OnMapFinished();
                    break;
                case Content.CnType.Ambush:
                    // The room is kept so that CompleteLastAmbushRoom can empty it and open its
                    // neighbours after the battle. Pressing it does not open them.
                    lastAmbushRoomId = roomId;
                    this.OnBattleStarted(roomId, this.Model.Content.GetBattleContent(roomId));
                    raidData.IncreaseRoomsExplored();
                    break;
                case Content.CnType.AmmoTerminal:
                    // The room is kept so that OnTerminalClosed knows which terminal was used.
                    // Nothing changes until the terminal closes.
                    lastTerminalRoomId = roomId;
                    // ContentId must be an exact ItType name, or Enum.Parse throws.
                    terminalAmmo = (IngameItem.ItType)Enum.Parse(typeof(IngameItem.ItType), content.ContentId);

                    Viewer.OpenAmmoTerminal(terminalAmmo);
                    break;
                case Content.CnType.HealTerminal:
                    lastTerminalRoomId = roomId;

                    Viewer.OpenHealTerminal();
                    break;
                // The corpse becomes an Item room, and the room is not counted as explored yet. It
                // is counted and its neighbours open only when that item is picked up.
                case Content.CnType.Corpse:
                    this.OnCorpseSearched(roomId);
                    Singleton<Quests>.Instance.RegisterEvent(Quest.QtType.SearchCorpse, 1);
                    Singleton<AchievManager>.Instance.RegisterCorpseSearch();

                    this.Model.Content.MakeRoomItem(roomId);
                    break;
                case Content.CnType.Box:
                    // Each press lowers the count by one and shows the "box" sprite for the count,
                    // floored at 0. Starting from 2, the presses give "box1", "box0", and then
                    // "box0" again at -1, and only that third press breaks the box. The indexer
                    // throws if this room never went through OnContentAdded.
                    int boxAttacksRemaining = boxCapacityInfo[roomId];
                    boxAttacksRemaining--;

                    this.OnBoxAttacked(roomId, "box" + (boxAttacksRemaining >= 0 ? boxAttacksRemaining : 0));

                    if (boxAttacksRemaining < 0)
                    {
                        Singleton<AchievManager>.Instance.RegisterBoxDestroy();
                        Singleton<Quests>.Instance.RegisterEvent(Quest.QtType.DestroyBox, 1);
                        this.Model.Content.MakeRoomItem(roomId);
                    }

                    // The negative count is stored back. A later press only gets here if the room
                    // is still a Box, and then it counts down further.
                    boxCapacityInfo[roomId] = boxAttacksRemaining;
                    break;
                case Content.CnType.Item:
                    IngameItem.ItType itemType = (IngameItem.ItType)Enum.Parse(typeof(IngameItem.ItType),
                        content.ContentId);
                    IngameItem item = Singleton<Items>.Instance.GetAll().First(i => i.Type == itemType);
                    IngameItem.ItKind kind = IngameItem.GetItemKind(itemType);

                    raidData.CurrentAvatar.TakeItem(kind, item);
                    OnItemGained(roomId, itemType);

                    // The display is refreshed only after a medkit is taken, since other kinds are
                    // not shown on these bars.
                    if (kind == IngameItem.ItKind.Medkit)
                    {
                        Viewer.OnPlayerHealthUpdated(raidData.CurrentAvatar.CurrentHealth,
                            raidData.CurrentAvatar.MaxHealth);
                        Viewer.OnPlayerPoisonLevelChanged(raidData.CurrentAvatar.ToxicLevel,
                            raidData.CurrentAvatar.MaxHealth);

                    }
                    raidData.IncreaseRoomsExplored();
                    this.Model.Content.MakeRoomEmpty(roomId);
                    this.Model.Splitter.OpenNearby(roomId);
                    break;
            }
        }
    }
}
