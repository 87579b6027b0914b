/*
 * Builds and updates the raid map UI from the splitter's and content manager's events. Init wires
 * every subscription and creates the room list, so it must run before any other handler.
 * OnMapObjectCreated instantiates a hidden Room per map object, places it on a 16-unit grid and
 * moves its icon, content, label and blick parts into shared layer parents while growing the map
 * bounds. OnAllMapObjectsCreated then sizes the map from those bounds. Content, monster-count and
 * exploration events look up the Room by id and call its matching Init or Show method. The class
 * also drives the hero health and poison bars, item and box effects, and terminal menus.
 */
using AlvoRo.BusinessLogic;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class MapViewer : CommonScreen
	{
		/// <summary>
		/// Both events start with an empty delegate, so they can be raised with no subscriber and
		/// no null check.
		/// </summary>
		public event Action<bool> OnTerminalClosed = delegate {};
		public event Action<int> OnRoomPressed = delegate {};
		
		[SerializeField]
		Image mapBackground;
		[SerializeField]
		IngameMercIcon ingameMercIcon;
		[SerializeField]
		GameObject arsenalButtonGO;
		[SerializeField]
		Image heroHealthBar;
		[SerializeField]
		Image heroPoisonBar;
		[SerializeField]
		Text nymericHeroHealth;

		[SerializeField]
		Room roomPrefab;
		[SerializeField]
		RectTransform roomParent;
		[SerializeField]
		RectTransform offset;
		[SerializeField]
		Transform bgIconParent;
		[SerializeField]
		Transform blickParent;
		[SerializeField]
		Transform contentIconParent;
		[SerializeField]
		Transform labelParent;
		[SerializeField]
		ScrollMap scrollMap;
		[SerializeField]
		ParticleSystem bloodParticleSystem;
		[SerializeField]
		ParticleSystem boxParticleSystem;
		[SerializeField]
		FlyingObjsManager flyingObjsManager;
		[SerializeField]
		Color[] lightColors;
		[SerializeField]
		Color[] roomColors;
		[SerializeField]
		ArsenalButton arsenalButton;

		ContentManager contentManager;
		DetailSplitter Splitter;
		/// <summary>
		/// Filled only by OnMapObjectCreated. Lookups by RoomId use Single or SingleOrDefault,
		/// which throw if two rooms share an id.
		/// </summary>
		List<Room> DisplayedObjects;
		RaidData raidData;

		/// <summary>
		/// Left and bottom start high so the first Min replaces them. Right and top start at 0, so
		/// Max never reports a value below 0.
		/// </summary>
		int leftCorner = 10000;
		int rightCorner;
		int topCorner;
		int bottomCorner = 10000;

		public void Init(DetailSplitter splitter, ContentManager nContentManager, RaidData data)
		{
			Splitter = splitter;
			contentManager = nContentManager;
			raidData = data;
			
			DisplayedObjects = new List<Room>();

			scrollMap.Tapped += OnScrollTapped;
			Splitter.OnMapObjectCreated += OnMapObjectCreated;
			Splitter.stateKeeper.OnMapObjectExplored += OnMapObjectExplored;
			Splitter.OnAllMapObjectsCreated += OnAllMapObjectsCreated;
			contentManager.OnContentAdded += OnContentAdded;
			contentManager.OnContentChanged += OnContentChanged;
			contentManager.OnRoomMonsterCountChanged += OnRoomMonsterCountChanged;
			// The icon key is "unit_" plus the lowercased merc type and its level, with no
			// separator between the type and the level.
			ingameMercIcon.Init ("unit_" + data.CurrentMerc.Type.ToString ().ToLower () + data.CurrentMerc.Level, raidData.CurrentMapEvent == MapEvent.SuperArmor);
			// The arsenal button is hidden during the SuperArmor event, matching the flag passed
			// to the merc icon.
			arsenalButtonGO.SetActive (raidData.CurrentMapEvent != MapEvent.SuperArmor);
		}

		public void OnItemGained(int roomId, IngameItem.ItType itType)
		{
			var room = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
			var item = Singleton<Items>.Instance.GetAll().First(i => i.Type == itType);
			var itemKind = IngameItem.GetItemKind(itType);
			// The spawn point sums three local positions: the scrolled room parent, the map offset
			// and the room's content icon.
			float x = roomParent.transform.localPosition.x + offset.localPosition.x + room.contentIcon.transform.localPosition.x;
			float y = roomParent.transform.localPosition.y + offset.localPosition.y + room.contentIcon.transform.localPosition.y;
			// Picking up ammo changes what the arsenal button shows, so it is refreshed before the
			// flying item spawns.
			if (itemKind == IngameItem.ItKind.Ammo)
			{
				arsenalButton.UpdateInfo();
			}
			flyingObjsManager.Spawn(itemKind, item.Type, x, y);
		}

		/// <summary>
		/// Moves the shared blood effect onto the room's content icon. Clear before Play restarts
		/// it even if a previous burst is still running.
		/// </summary>
		public void OnCorpseSearched(int roomId)
		{
			var room = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
			bloodParticleSystem.transform.localPosition = room.contentIcon.transform.localPosition;
			bloodParticleSystem.Clear();
			bloodParticleSystem.Play();
		}

		public void OnBoxAttacked(int roomId, string boxId)
		{
			var room = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
			// The box is re-initialized with the new boxId before the hit effect plays on it.
			room.InitBox(boxId);
			boxParticleSystem.transform.localPosition = room.contentIcon.transform.localPosition;
			boxParticleSystem.Clear();
			boxParticleSystem.Play();
		}

		public void OnPlayerHealthUpdated(int currentHealth, int maxHealth)
		{
			nymericHeroHealth.text = currentHealth.ToString ();
			// The bar's full width is 46 units, scaled by the health fraction. For example, 30 of
			// 60 health gives a width of 23, and the bar's height is kept.
			heroHealthBar.rectTransform.sizeDelta = new Vector2(46 * ((float)currentHealth / maxHealth), heroHealthBar.rectTransform.sizeDelta.y);
		}

		public void OnPlayerPoisonLevelChanged(int poisonLevel, int maxHealth)
		{
			// Poison is scaled against max health, so poison equal to max health fills the full 46
			// units.
			heroPoisonBar.rectTransform.sizeDelta = new Vector2(46 * ((float)poisonLevel / maxHealth), heroPoisonBar.rectTransform.sizeDelta.y);
		}

		public void OpenAmmoTerminal(IngameItem.ItType ammoType)
		{
			// Each terminal opening adds a TerminalClosed subscription, which TerminalClosed
			// removes again before closing the menu.
			var terminal = menuManager.OpenMenu<TerminalMenu>() as TerminalMenu;
			terminal.InitAmmo(ammoType);
			terminal.OnTerminalClosed += TerminalClosed;
		}

		public void OpenHealTerminal()
		{
			var terminal = menuManager.OpenMenu<TerminalMenu>() as TerminalMenu;
			terminal.InitHeal();
			terminal.OnTerminalClosed += TerminalClosed;
		}

		private void Start ()
		{
			arsenalButton.Init(Singleton<GlobalInventory>.Instance.GetActualWeapon(raidData.CurrentMerc.Type), raidData.CurrentMerc, menuManager);
		}

		private void OnEnable ()
		{
			arsenalButton.UpdateInfo ();
		}

		/// <summary>
		/// The result is forwarded first. The opened menu is fetched before CloseMenu so the
		/// handler can still be detached from it.
		/// </summary>
		private void TerminalClosed (bool isTerminalUsed)
		{
			OnTerminalClosed(isTerminalUsed);
			var terminal = menuManager.GetOpenedMenu<TerminalMenu>() as TerminalMenu;
			terminal.OnTerminalClosed -= TerminalClosed;
			menuManager.CloseMenu<TerminalMenu>();
		}

		/// <summary>
		/// The tapped object is matched against room icons. Inactive rooms, wide corridors and
		/// junctions are skipped, and only the first match is reported.
		/// </summary>
		void OnScrollTapped(GameObject tappedRoom)
		{
			foreach (Room obj in DisplayedObjects)
			{
				if (!obj.gameObject.activeSelf) continue;
				if (obj.IsWideCorridor || obj.IsJunction) continue;
				if (obj.icon.gameObject == tappedRoom)
				{
					obj.PressFeedback();
					obj.SoundPressFeedback();
					OnRoomPressed (obj.RoomId);
					return;
				}
			}
		}

		void OnMapObjectCreated(int id, ExplorableType type, Pair<int, int> position, Pair<int, int> size)
		{
			var roomObj = Instantiate(roomPrefab);
			roomObj.RoomId = id;
			roomObj.Type = type;
			// Both color arrays are indexed by location Id minus 1, so location Id 1 uses entry 0.
			// Each array needs an entry for every location.
			roomObj.icon.color = roomColors [raidData.CurrentLocation.Id - 1];
			roomObj.transform.SetParent(roomParent, false);
			roomObj.InitVisual (type, lightColors[raidData.CurrentLocation.Id - 1]);

			Pair<float, float> roomOffset = GetRoomOffset(type);
			// Grid cells are 16 units and Y is flipped around row 100. For example, a SemiHall at
			// (3, 10) gets 3*16+8 = 56 and (100-10)*16+8 = 1448.
			roomObj.transform.localPosition = new Vector3(position.X * 16 + roomOffset.X, (100 - position.Y) * 16 + roomOffset.Y, 0);
			// SetParent with false keeps the icon's local values, so its world position is saved
			// and restored to keep it in place under bgIconParent.
			var pos = roomObj.icon.transform.position;
			roomObj.icon.transform.SetParent(bgIconParent, false);
			roomObj.icon.transform.position = pos;
			// These SetParent calls keep world position by default, so the parts stay where the
			// prefab put them.
			roomObj.contentIcon.transform.SetParent(contentIconParent);
			roomObj.labelsParent.transform.SetParent(labelParent);
			roomObj.blick.transform.SetParent(blickParent);
			// Inner rooms do not extend the map bounds; the bounds use each icon's rect edges.
			if (type != ExplorableType.InnerRoom)
			{
				var rt = (RectTransform)roomObj.icon.transform;
				leftCorner = Mathf.Min(leftCorner, (int)(rt.localPosition.x - rt.sizeDelta.x / 2));
				rightCorner = Mathf.Max(rightCorner, (int)(rt.localPosition.x + rt.sizeDelta.x / 2));
				topCorner = Mathf.Max(topCorner, (int)(rt.localPosition.y + rt.sizeDelta.y / 2));
				bottomCorner = Mathf.Min(bottomCorner, (int)(rt.localPosition.y - rt.sizeDelta.y / 2));
			}
			// Rooms stay hidden until OnMapObjectExplored shows them.
			roomObj.HideRoom();

			DisplayedObjects.Add(roomObj);
		}

		void OnContentAdded(int roomId, global::AlvoRo.BusinessLogic.Content.CnType type, string contentId)
		{
			var roomObj = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
			switch (type)
			{
				case global::AlvoRo.BusinessLogic.Content.CnType.Start:
					// The start room's icon is brought to the view center through the current map
					// offset.
					CentrateScrollOnRoom(roomObj.icon.transform);
					roomObj.InitStartRoom ();
					break;
				case global::AlvoRo.BusinessLogic.Content.CnType.Box:
					roomObj.InitBox (contentId);
					break;
				case global::AlvoRo.BusinessLogic.Content.CnType.Finish:
					roomObj.InitFinish ();
					break;
				case global::AlvoRo.BusinessLogic.Content.CnType.Ambush:
					roomObj.InitAmbush (contentId);
					break;
				case global::AlvoRo.BusinessLogic.Content.CnType.Item:
					roomObj.InitItem (contentId);
					break;
				case global::AlvoRo.BusinessLogic.Content.CnType.Corpse:
					roomObj.InitCorpse (contentId);
					break;
				case global::AlvoRo.BusinessLogic.Content.CnType.AmmoTerminal:
				case global::AlvoRo.BusinessLogic.Content.CnType.HealTerminal:
					roomObj.InitTerminal (type);
					break;
				default:
					break;
			}
		}

		void OnContentChanged(int roomId, global::AlvoRo.BusinessLogic.Content.CnType type, string contentId)
		{
			// Box, corpse, ambush and empty changes all revert the room to empty, while an item
			// change shows the new item.
			var roomObj = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
			switch (type)
			{
				case global::AlvoRo.BusinessLogic.Content.CnType.Empty:
				case global::AlvoRo.BusinessLogic.Content.CnType.Ambush:
				case global::AlvoRo.BusinessLogic.Content.CnType.Corpse:
				case global::AlvoRo.BusinessLogic.Content.CnType.Box:
					roomObj.InitEmpty ();
					break;
				case global::AlvoRo.BusinessLogic.Content.CnType.Item:
					roomObj.InitItem (contentId);
					break;
				default:
					break;
			}
		}

		void OnRoomMonsterCountChanged(int roomId, int monstersCount, bool hasQuestMonsters)
		{
			var roomObj = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
			roomObj.SetAmbushMonstersCount (monstersCount, hasQuestMonsters);
		}

		/// <summary>
		/// Junction icons are moved to the end of their parent so they draw over the other
		/// background icons.
		/// </summary>
		void OnAllMapObjectsCreated()
		{
			foreach (var room in DisplayedObjects)
			{
				if (room.Type == ExplorableType.JunctionHoriz || room.Type == ExplorableType.JunctionVert)
					room.icon.transform.SetAsLastSibling ();
			}
			// A 48-unit margin is added on each side. For example, left 0, right 200, top 400 and
			// bottom 100 give a 296 by 396 map with offset (48, -448).
			int mapWidth = rightCorner - leftCorner + 96;
			int mapHeight = topCorner - bottomCorner + 96;
			roomParent.sizeDelta = new Vector2(mapWidth, mapHeight);
			offset.transform.localPosition = new Vector3(-leftCorner + 48, -topCorner - 48);
			mapBackground.color = roomColors[raidData.CurrentLocation.Id - 1];
			// The location color is reused at 75% alpha.
			mapBackground.color = new Color(mapBackground.color.r, mapBackground.color.g, mapBackground.color.b, 0.75f);
		}

		void OnMapObjectExplored(int roomId)
		{
			// Single throws if no room has this id.
			var roomObj = DisplayedObjects.Single(room => room.RoomId == roomId);
			roomObj.ShowRoom ();
			roomObj.ExploreFeedback ();
		}

		void CentrateScrollOnRoom(Transform room)
		{
			// The room parent is shifted by the offset's magnitude minus the room's local
			// position.
			float roomY = Mathf.Abs(offset.transform.localPosition.y) - room.localPosition.y;
			float roomX = Mathf.Abs(offset.transform.localPosition.x) - room.localPosition.x;
			roomParent.transform.localPosition = new Vector3(roomX, roomY, 0);
		}

		/// <summary>
		/// The offset shifts multi-cell shapes onto their grid anchor. Halls move 16 on both axes,
		/// wide corridors move 16, 32 or 48 along their axis, and junctions move -8.
		/// </summary>
		Pair<float, float> GetRoomOffset(ExplorableType roomType)
		{
			switch (roomType)
			{
				case ExplorableType.SemiHall:
					return new Pair<float, float>(8, 8);
				case ExplorableType.Hall:
				case ExplorableType.RombHall:
				case ExplorableType.CenterHall:
					return new Pair<float, float>(16, 16);
				case ExplorableType.JunctionHoriz:
					return new Pair<float, float>(-8, 0);
				case ExplorableType.JunctionVert:
					return new Pair<float, float>(0, -8);
				case ExplorableType.WideLittleCorridorHoriz:
					return new Pair<float, float>(16, 0);
				case ExplorableType.WideLittleCorridorVert:
					return new Pair<float, float>(0, 16);
				case ExplorableType.WideSmallCorridorHoriz:
					return new Pair<float, float>(32, 0);
				case ExplorableType.WideSmallCorridorVert:
					return new Pair<float, float>(0, 32);
				case ExplorableType.WideLargeCorridorHoriz:
					return new Pair<float, float>(48, 0);
				case ExplorableType.WideLargeCorridorVert:
					return new Pair<float, float>(0, 48);
				default:
					return new Pair<float, float>(0, 0);
			}
		}
	}
}
