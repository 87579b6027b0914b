using System;

namespace AlvoRo.Client
{
    public interface IScreenManager
    {
        event Action<CommonScreen> OnScreenDeactivated;

        CommonScreen ActivateScreen<T>() where T : CommonScreen;

        void DeactivateScreen<T>() where T : CommonScreen;
    }
}
