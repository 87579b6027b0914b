/*
 * Base for popup menus. Init hands in the menu manager and blackboard, Awake builds a reusable
 * window bounce, and every enable dims the background to 0.85 alpha and bounces the window, either
 * animated or set at once depending on the two inspector flags.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Inputs = UnityEngine.Input;

namespace AlvoRo.Client
{
    public class CommonMenu : MonoBehaviour
    {
        [SerializeField]
        private bool animatedFade = true;

        [SerializeField]
        private bool animatedWindow = true;

        [SerializeField]
        private Transform window;

        [SerializeField]
        private Image backgroundFade;

        /// <summary>
        /// Subclasses read this and the blackboard in Start and in their handlers, so Init has to
        /// run before the menu's Start.
        /// </summary>
        protected IMenuManager menuManager;

        protected Blackboard blackboard;

        private Sequence openFeedbackSeq;

        public virtual void Init(IMenuManager manager, Blackboard board)
        {
            menuManager = manager;
            blackboard = board;
        }

        protected virtual void Awake()
        {
            // Auto-kill is off so the sequence outlives its first play and Restart can replay it
            // on each enable; Pause stops it from starting as soon as it is built.
            openFeedbackSeq = DOTween.Sequence().SetAutoKill(false).Pause();
            openFeedbackSeq.Append(window.transform.DOScale(0.98f, 0.095f));
            openFeedbackSeq.Append(window.transform.DOScale(1f, 0.095f));
        }

        protected virtual void OnEnable()
        {
            if (animatedFade)
            {
                backgroundFade.color = new Color(1f, 1f, 1f, 0f);
                ShortcutExtensions46.DOFade(backgroundFade, 0.85f, 0.2f);
            }
            else
            {
                backgroundFade.color = new Color(1f, 1f, 1f, 0.85f);
            }
            if (animatedWindow)
            {
                // The window starts slightly enlarged, then shrinks to 0.98 and settles at 1,
                // taking 0.095 s per step.
                window.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
                openFeedbackSeq.Restart();
            }
        }
    }
}
