/*
 * Creates and destroys UI screens by type, with one live instance per screen type. Awake indexes
 * the serialized prefabs by their runtime type. ActivateScreen<T> instantiates the matching prefab
 * under screenRoot as the topmost child and hands it this manager, the menu manager and the
 * blackboard. DeactivateScreen<T> removes the screen from the active set, raises
 * OnScreenDeactivated and destroys its GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlvoRo.Client
{
    public class ScreenManager : MonoBehaviour, IScreenManager
    {
        [SerializeField]
        private MenuManager menuManager;
        
        [SerializeField]
        private Blackboard blackboard;
        
        [SerializeField]
        private Transform screenRoot;

        [SerializeField]
        private CommonScreen[] screenPrefabs;

        private Dictionary<Type, CommonScreen> activeScreens;
        private Dictionary<Type, CommonScreen> cashedScreenPrefabs;
        
        public event Action<CommonScreen> OnScreenDeactivated = (a) => {};
        
        /// <summary>
        /// The lookup uses the exact type T: a prefab is found only if its concrete class is T.
        /// Activating a type that is already active makes activeScreens.Add throw.
        /// </summary>
        public CommonScreen ActivateScreen<T>() where T : CommonScreen
        {
            Type type = typeof(T);
            
            CommonScreen screenPrefab = cashedScreenPrefabs.ContainsKey(type) ? cashedScreenPrefabs[type] : null;
            
            if (screenPrefab == null)
            {
                Debug.Log("ScreenMananger eror: Cannot activate screen, type '" + type + "' not exist.");
                return null;
            }
            
            CommonScreen screen = Instantiate(screenPrefab);
            screen.transform.SetParent(screenRoot, false);
            screen.transform.SetAsLastSibling();
            
            activeScreens.Add(type, screen);
            
            // Для меню, которые зависят от других менюшек нужно передавать их в этом методе init
            screen.Init(this, menuManager, blackboard);
            
            return screen;
        }
        
        public void DeactivateScreen<T>() where T : CommonScreen
        {
            Type type = typeof(T);
            
            CommonScreen screen = activeScreens.ContainsKey(type) ? activeScreens[type] : null;
            
            if (screen == null)
            {
                Debug.Log("ScreenMananger eror: Cannot deactivate screen, activated screen with type '" + type + "' not exist.");
                return;
            }
            
            activeScreens.Remove(type);
            
            // Listeners receive the screen before Destroy, while its GameObject still exists.
            OnScreenDeactivated(screen);
            
            Destroy(screen.gameObject);
        }

        private void Awake()
        {
            activeScreens = new Dictionary<Type, CommonScreen>();
            
            cashedScreenPrefabs = new Dictionary<Type, CommonScreen>();
            foreach (var screenPrefab in screenPrefabs)
            {
                // Two prefabs of the same class would make Add throw here.
                cashedScreenPrefabs.Add(screenPrefab.GetType(), screenPrefab);
            }
        }
    }
}
