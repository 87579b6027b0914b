/*
 * Lets a caller turn off a screen by naming its type.
 */
namespace AlvoRo.Client
{
    public interface IScreenManager
    {
        void DeactivateScreen<T>() where T : CommonScreen;
    }
}
