/*
 * Base for menus: stores the menu manager and blackboard passed to Init, pins a child named
 * BackButton to the top-left corner, and plays an opening animation on enable. When enabled, the
 * background fades to 85% opacity and the window shrinks from 1.1 to 0.98 and then settles at 1.
 * Tweens targeting this gameObject are killed on disable and destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;

namespace AlvoRo {
    public class CommonMenu : MonoBehaviour {
        [SerializeField]
        Transform window;
        [SerializeField]
        protected Image backgroundFade;

        [SerializeField] 
        bool animatedFade = true;
        [SerializeField] 
        bool animatedWindow = true;

        protected IMenuManager menuManager;
        protected Blackboard blackboard;
        Sequence openFeedbackSeq;


        #region Unity CallBacks

        public bool IsBackButtonPressed {
            // True only on the frame Escape goes down.
            get { return Input.GetKeyDown(KeyCode.Escape); }
        }
    
        public virtual void Init(IMenuManager manager, Blackboard board)
        {
            menuManager = manager;
            blackboard = board;
        }

        protected virtual void Awake() {
            Transform buttonTransform = transform.Find("BackButton");

            if (buttonTransform != null) {
                RectTransform rt = buttonTransform.GetComponent<RectTransform>();

                // Anchor and pivot both sit at the top-left, so the offset (5, -6) is measured
                // from that corner.
                rt.anchorMax = rt.anchorMin = rt.pivot = new Vector2(0,1);
                rt.anchoredPosition = new Vector2(5, -6);
            }
        }

        protected void StartSequenceOn(Transform transform) {

            // Kills any earlier tween on the transform so a new sequence doesn't fight it.
            DOTween.Kill(transform);
            // Auto-kill is off and the sequence is paused, so the same sequence can be restarted;
            // each step lasts 0.095 s.
            openFeedbackSeq = DOTween.Sequence().SetAutoKill(false).Pause().SetTarget(transform);

            openFeedbackSeq.Append(window.transform.DOScale(0.98f, 0.095f).SetTarget(transform));

            openFeedbackSeq.Append(window.transform.DOScale(1f, 0.095f).SetTarget(transform));

            openFeedbackSeq.SetTarget(transform).Restart(true, -1);
        }


        protected virtual Transform GetWindow 
        {
            get { 
                return window;
            }
        }

        public Canvas canvas {
            get { 
                // Searches the parents on every access rather than caching the result.
                return gameObject.GetComponentInParent<Canvas>();
            }
        }

        protected virtual void OnEnable() {
            if (animatedFade) {
                backgroundFade.color = new Color(1, 1, 1, 0);
                backgroundFade.DOFade(0.85f, 0.2f).SetTarget(backgroundFade.gameObject);
            } else {
                backgroundFade.color = new Color(1, 1, 1, 0.85f);
            }

            if (animatedWindow) {
                // Starting at 1.1 makes the first step of the sequence shrink the window to 0.98.
                window.transform.localScale = new Vector3(1.1f, 1.1f, 1);
                StartSequenceOn(window);
                openFeedbackSeq.SetTarget(transform).Restart(true, -1);
            }
        }

        protected Transform getWindow {
            get { 
                return window;
            }
        }

        protected virtual void OnDisable() {
            DOTween.Kill(gameObject);
        }

        protected virtual void OnDestroy() {
            DOTween.Kill(gameObject);
        }

        #endregion
    }
}
