/*
 * Creates and destroys UI screens by type from a serialized list of prefabs. Awake indexes the
 * prefabs by their runtime type, so it must run before ActivateScreen. ActivateScreen instantiates
 * the matching prefab under the screen root, places it on top of its siblings and records it as
 * active. It then initializes the screen with this manager, the menu manager and the blackboard.
 * DeactivateScreen removes the instance, raises OnScreenDeactivated, kills its tweens and destroys
 * it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlvoRo
{
    public class ScreenManager : MonoBehaviour, IScreenManager
    {
        /// <summary>
        /// Starts with an empty handler so Invoke needs no null check.
        /// </summary>
        public event Action<CommonScreen> OnScreenDeactivated = a => { };

        [SerializeField] private MenuManager menuManager;
        [SerializeField] private Blackboard blackboard;
        [SerializeField] private Transform screenRoot;
        [SerializeField] private CommonScreen[] screenPrefabs;
        private Dictionary<Type, CommonScreen> cashedScreenPrefabs;

        public Dictionary<Type, CommonScreen> activeScreens { get; private set; }

        public CommonScreen ActivateScreen<T>() where T : CommonScreen
        {
            var type = typeof(T);
            // Matches only the exact type T, so a prefab whose type derives from T is not found.
            var screenPrefab = cashedScreenPrefabs.ContainsKey(type) ? cashedScreenPrefabs[type] : null;
            if (screenPrefab == null)
            {
                Debug.Log("ScreenMananger error: Cannot activate screen, type '" + type + "' not exist.");
                return null;
            }

            var screen = Instantiate(screenPrefab);
            screen.transform.SetParent(screenRoot, false);
            screen.transform.SetAsLastSibling();
            // Only one instance per type can be active; activating an already active type throws
            // on the duplicate key.
            activeScreens.Add(type, screen);
            screen.Init(this, menuManager, blackboard);

            return screen;
        }
        
        public void DeactivateScreen<T>() where T : CommonScreen
        {
            var type = typeof(T);
            var screen = activeScreens.ContainsKey(type) ? activeScreens[type] : null;
            if (screen == null)
            {
                Debug.Log("ScreenMananger warning: Cannot deactivate screen, activated screen with type '" + type + "' not exist.");
                return;
            }

            activeScreens.Remove(type);
            OnScreenDeactivated.Invoke(screen);
            // Stops tweens targeting the game object so they do not keep running on a destroyed
            // object.
            DOTween.Kill(screen.gameObject);
            Destroy(screen.gameObject);
        }

        private void Awake()
        {
            activeScreens = new Dictionary<Type, CommonScreen>();

            cashedScreenPrefabs = new Dictionary<Type, CommonScreen>();
            foreach (var screenPrefab in screenPrefabs)
            {
                // Two prefabs of the same type make Add throw here.
                cashedScreenPrefabs.Add(screenPrefab.GetType(), screenPrefab);
            }
        }

        public static void RestartGame()
        {
            SceneManager.LoadScene("initial");
        }
    }
}
