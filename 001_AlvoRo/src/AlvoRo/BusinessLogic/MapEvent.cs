namespace AlvoRo.BusinessLogic
{
    /// <summary>
    /// The event drawn once per raid from the location's events column. None (0) is a raid without
    /// an event.
    /// </summary>
    public enum MapEvent
    {
        None,
        Carnage,
        Boxes,
        ToxicGas,
        SuperArmor
    }
}
