/*
 * Opens menus by instantiating prefabs, keyed by each prefab's concrete type, under menuRoot. It
 * keeps at most one open instance per type and raises MenuOpened and MenuClosed around opening and
 * closing. Awake builds both dictionaries, so the other methods depend on it having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo.Client
{
public class MenuManager : MonoBehaviour, IMenuManager
{
	public event Action<CommonMenu> MenuOpened = delegate { };
	public event Action<CommonMenu> MenuClosed = delegate { };

    [SerializeField]
    private Blackboard blackboard = null;

	[SerializeField]
	private Transform menuRoot = null;

	[SerializeField]
	private CommonMenu[] menuPrefabs = null;

	private Dictionary<Type, CommonMenu> openedMenus;
	private Dictionary<Type, CommonMenu> cashedMenuPrefabs;

	private void Awake()
	{
		openedMenus = new Dictionary<Type, CommonMenu>();
		cashedMenuPrefabs = new Dictionary<Type, CommonMenu>();

		foreach (var menuPrefab in menuPrefabs)
		{
			// The key is the prefab's runtime class, so OpenMenu<T> must name that exact class
			// rather than a base type. Two prefabs of the same class make Add throw.
			cashedMenuPrefabs.Add(menuPrefab.GetType(), menuPrefab);
		}
	}

    public CommonMenu OpenMenu<T>()
		where T: CommonMenu
	{
		var type = typeof(T);
		// A type with no prefab is logged and yields null.
		var menuPrefab = cashedMenuPrefabs.ContainsKey(type) ? cashedMenuPrefabs[type] : null;

		if (menuPrefab == null)
		{
			Debug.Log("MenuMananger eror: Cannot open menu, type '" + type + "' not exist.");
			return null;
		}

		if (openedMenus.ContainsKey(type))
		{
			return openedMenus[type];
		}

		var menu = Instantiate(menuPrefab);
        // Passing false keeps the prefab's local layout. SetAsLastSibling puts the new menu last
        // among menuRoot's children.
        menu.transform.SetParent(menuRoot, false);
        menu.transform.SetAsLastSibling();
		// Opening a menu type that is already open returns the existing copy above, so Add never
		// sees a duplicate key.
		openedMenus.Add(type, menu);

		// Init runs before MenuOpened, so handlers receive an already initialized menu.
		menu.Init(this, blackboard);
		// Handlers receive the new copy, as MenuClosed does with the opened copy.
		MenuOpened(menu);

		return menu;
	}

	public int GetOpenedMenusCount()
	{
		return openedMenus.Count;
	}

	public CommonMenu GetOpenedMenu<T>()
		where T: CommonMenu
	{
		var type = typeof(T);
		var menu = openedMenus.ContainsKey(type) ? openedMenus[type] : null;

		if (menu == null)
		{
			Debug.Log("MenuMananger eror: Cannot get menu with type '" + type + "' not exist.");
			return null;
		}

		return menu;
	}

    public bool IsAnyMenuOpened()
    {
        return openedMenus.Count > 0;
    }

    public List<CommonMenu> GetOpenedMenus()
    {
        // The list follows dictionary enumeration order, which is not guaranteed to match the
        // order the menus were opened.
        return openedMenus.Select(p => p.Value).ToList();
    }

    public bool IsOpenedMenu<T>()
		where T: CommonMenu
	{
		return openedMenus.ContainsKey(typeof(T));
	}

    public void CloseMenu<T>()
		where T: CommonMenu
	{
		var type = typeof(T);
		var menu = openedMenus.ContainsKey(type) ? openedMenus[type] : null;

		if (menu == null)
		{
			Debug.Log("MenuMananger eror: Cannot close menu, opened menu with type '" + type + "' not exist.");
			return;
		}

		// The menu leaves the open set before MenuClosed fires, so handlers already see it as
		// closed; Unity's Destroy takes effect later.
		openedMenus.Remove(type);
		MenuClosed(menu);

		Destroy(menu.gameObject);
	}
}
}
