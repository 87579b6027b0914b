/*
 * Menus built on CommonMenu hide a configured set of scene objects while they are enabled and show
 * them again when disabled. ExitMenu quits the application from its exit button. It closes itself
 * on Escape or cancel, and through OnDisable that brings the hidden objects back.
 */
using System.Collections.Generic;
using DS.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer {


    public class CommonMenu : MonoBehaviour
    {
        [SerializeField] List<GameObject> elementsToHide;

        /// <summary>
        /// Overrides should call the base method, or the listed elements stay visible while the
        /// menu is open.
        /// </summary>
        protected virtual void OnEnable()
        {
            foreach(var el in elementsToHide)
            {
                el.gameObject.SetActive(false);
            }
        }
        protected virtual void OnDisable()
        {
            foreach (var el in elementsToHide)
            {
                el.gameObject.SetActive(true);
            }
        }
    }

    public class ExitMenu : CommonMenu
    {
        
        [SerializeField] Button exitButton;
        [SerializeField] Button cancelButton;


        void Start()
        {
            exitButton.onClick.AddListener(OnExitButtonClicked);
            cancelButton.onClick.AddListener(OnCancelButtonClicked);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // The menu is deactivated rather than destroyed, so it can be reopened, and
                // deactivating it fires OnDisable to restore the hidden elements.
                gameObject.SetActive(false);
            }
        }

        void OnExitButtonClicked()
        {
            Application.Quit();
        }

        void OnCancelButtonClicked()
        {
            gameObject.SetActive(false);
        }
    }
}
