/*
 * Base screen component that gets the screen manager, menu manager and shared blackboard through
 * Init, and kills its tweens when destroyed.
 */
using UnityEngine;
using DG.Tweening;

namespace AlvoRo
{
    public class CommonScreen : MonoBehaviour
    {
        protected IScreenManager screenManager;
        protected IMenuManager menuManager;
        protected Blackboard blackboard;

        public virtual void Init(IScreenManager scrManager, IMenuManager mnManager, Blackboard board)
        {
            screenManager = scrManager;
            menuManager = mnManager;
            blackboard = board;
        }

        private void OnDestroy()
        {
            // Kills tweens targeting this GameObject without completing them.
            DOTween.Kill(gameObject, false);
        }
    }
}
