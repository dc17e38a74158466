namespace Pritatro.ZALTALIN.ACP.ASK.BLO
{
    /// <summary>
    /// The access-list element that a parent control of the access-level editor shows.
    /// </summary>
    public class AccessElement
    {
    }
}
