/*
 * Holds the screen manager, menu manager and blackboard that subclasses read; Init must run before
 * a subclass uses them.
 */
using UnityEngine;
using AlvoRo.BusinessLogic;

namespace AlvoRo.Client
{
	public class CommonScreen : MonoBehaviour 
	{
		protected IScreenManager screenManager { get; private set; }
		protected IMenuManager menuManager { get; private set; }
		protected Blackboard blackboard { get; private set; }

		public virtual void Init(IScreenManager scrManager, IMenuManager mnManager, Blackboard board)
		{
			screenManager = scrManager;
			menuManager = mnManager;
			blackboard = board;
		}
	}
}
