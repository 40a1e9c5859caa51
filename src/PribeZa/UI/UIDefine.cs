/*
 * Options a page passes to the TTUIPage constructor: layer, mode and collider.
 */
namespace PribeZa.UI
{
    public enum UIType
    {
        Normal,
        Fixed,
        PopUp,
    }

    public enum UIMode
    {
        DoNothing,
        HideOther,
    }

    public enum UICollider
    {
        None,
    }
}
