/*
 * Tells the game whether it starts normally or as the first raid.
 */
namespace AlvoRo.Client
{
    public enum GameStartType
    {
        NormalStart,
        FirstRaid
    }
}
