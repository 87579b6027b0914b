// The host's builder for the SDK sample's scene (the second program, started with --sample). There is no scene file:
// one Canvas object holds HCSDKGUI and its forms, in HCSDKGUI.forms order; each form carries the sample's component
// that its buttons call, and each button is named after the handler that it calls. The menu form (1) switches to the
// others (HCSDKGUI.SetStage), and each of those has a "back" button to the menu. Fields of the components that refer
// to buttons point at those buttons (Values below; every other field is filled by Inspector). Core.Draw and
// Core.UpdateHCSDK (a toggle's value) and GUI.SetActionParams (two arguments) are no button's handler and get none.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Example.Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static class SampleScene
	{
		public const int MenuStage = 1;

		// The forms in HCSDKGUI.forms order, for `show`.
		public static readonly List<GameObject> Forms = new List<GameObject>();

		private sealed class Form
		{
			public string Name;
			public Type Type;
			public string[] Buttons;

			public Form(string name, Type type, params string[] buttons)
			{
				Name = name;
				Type = type;
				Buttons = buttons;
			}
		}

		// The menu (no component) has a button per form after it, named after the form, and the SDK's stop.
		private static readonly Form[] FormList =
		{
			new Form("init", typeof(Core), "Initialize"),
			new Form("menu", null),
			new Form("profile", typeof(Profile), "NewProfile", "DeleteProfile", "RenameActiveProfile", "ActivateNextProfile",
				"ActivatePrevProfile", "ActivateProfile", "GetActiveProfileIndex", "GetIndexByProfileName", "GetProfileNameByIndex",
				"GetProfileQty", "ProfileNameExists"),
			new Form("properties", typeof(Properties), "SetAndGet", "Permanent"),
			new Form("purchases", typeof(Purchases), "PurchaseProduct", "RestoreTransactions", "RequestProductsInfo",
				"IsProductSupported", "GetProductByName", "GetProductById", "GetCountOfProduct"),
			new Form("articles", typeof(Articles), "Init", "IsSupported", "ShowButton", "HideButton", "ShowArticles", "HideArticles",
				"IsShown", "GetArticlesQuantity"),
			new Form("banners", typeof(Baners), "HCSmall", "HCFull"),
			new Form("socialNetworks", typeof(SocialNetworks), "NextNetwork", "GetNetworkName", "NetworkSupported", "IsLogined",
				"Login", "Logout", "Publish", "GetFriendList", "GetUserData", "GetScores", "SyncAchievements", "ShowAchievements",
				"Invite", "SubmitData", "GetData"),
			new Form("localization", typeof(Localization), "GetIndexOfNextLocalization", "GetIndexOfPrevLocalization",
				"GetIndexOfActiveLocalization", "GetShortNameOfActiveLocalization", "GetShortNames", "GetFullNameOfActiveLocalization"),
			new Form("promo", typeof(Promo), "IsBonusesSupported", "CheckBonuses", "ShowPromoForm"),
			new Form("gui", typeof(GUI), "ShowRateMe", "ShowPopUp"),
			new Form("tools", typeof(Tools), "GetManifestMetadata", "ConnectionInfo"),
		};

		// Buttons that start hidden until a handler shows them (Articles.Init, SocialNetworks after a login).
		private static readonly string[] Hidden =
		{
			"Articles.ShowButton", "Articles.HideButton", "Articles.ShowArticles", "Articles.HideArticles", "Articles.IsShown",
			"Articles.GetArticlesQuantity", "SocialNetworks.Logout", "SocialNetworks.Publish", "SocialNetworks.GetFriendList",
			"SocialNetworks.GetUserData", "SocialNetworks.GetScores", "SocialNetworks.Invite", "SocialNetworks.SubmitData",
			"SocialNetworks.GetData",
		};

		private static Dictionary<string, object> Values()
		{
			return new Dictionary<string, object>
			{
				{ "HCSDKGUI.autotestButton", false },
				{ "Core.initButton", new Inspector.Name("Initialize") },
				{ "Articles.init", new Inspector.Name("Init") },
				{ "Articles.showButton", new Inspector.Name("ShowButton") },
				{ "Articles.hideButton", new Inspector.Name("HideButton") },
				{ "Articles.showArticles", new Inspector.Name("ShowArticles") },
				{ "Articles.hideArticles", new Inspector.Name("HideArticles") },
				{ "Articles.isShown", new Inspector.Name("IsShown") },
				{ "Articles.getQuantity", new Inspector.Name("GetArticlesQuantity") },
				{ "SocialNetworks.loginBut", new Inspector.Name("Login") },
				{ "SocialNetworks.logoutBut", new Inspector.Name("Logout") },
				{ "SocialNetworks.publishBut", new Inspector.Name("Publish") },
				{ "SocialNetworks.getFriendListBut", new Inspector.Name("GetFriendList") },
				{ "SocialNetworks.getUserDataBut", new Inspector.Name("GetUserData") },
				{ "SocialNetworks.getScoresBut", new Inspector.Name("GetScores") },
				{ "SocialNetworks.invite", new Inspector.Name("Invite") },
				{ "SocialNetworks.submitData", new Inspector.Name("SubmitData") },
				{ "SocialNetworks.getData", new Inspector.Name("GetData") },
			};
		}

		public static void Build()
		{
			Inspector.Values = Values();
			Inspector.Shared.Clear();
			GameObject canvas = new GameObject("Canvas");
			HCSDKGUI gui = canvas.AddComponent<HCSDKGUI>();
			Forms.Clear();
			for (int i = 0; i < FormList.Length; i++)
			{
				Form form = FormList[i];
				GameObject go = new GameObject(form.Name);
				go.transform.SetParent(canvas.transform, false);
				Forms.Add(go);
				if (form.Type == null)
				{
					continue;
				}
				Component c = go.AddComponent(form.Type);
				Inspector.Fill(c);
				foreach (string handler in form.Buttons)
				{
					UnityAction call = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, handler);
					AddButton(go, handler, call).SetActive(!Hidden.Contains(form.Type.Name + "." + handler));
				}
				if (i > MenuStage)
				{
					int stage = i;
					AddButton(Forms[MenuStage], form.Name, () => gui.SetStage(stage));
					AddButton(go, "back", () => gui.SetStage(MenuStage));
				}
			}
			AddButton(Forms[MenuStage], "StopHCSDK", Forms[0].GetComponent<Core>().StopHCSDK);
			Inspector.Set(gui, "forms", new List<GameObject>(Forms));
			Inspector.Fill(gui);
		}

		// The button of that name in the form (made by Inspector for a field, else new), calling the handler.
		private static GameObject AddButton(GameObject form, string name, UnityAction handler)
		{
			Transform t = form.transform.Find(name);
			if (t == null)
			{
				t = new GameObject(name).transform;
				t.SetParent(form.transform, false);
			}
			t.gameObject.AddComponent<Button>().onClick.AddListener(handler);
			return t.gameObject;
		}
	}
}
