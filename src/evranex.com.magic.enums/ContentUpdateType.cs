/*
 * Three content update kinds; Product.UpdateType holds one.
 */
namespace evranex.com.magic.enums
{
    public enum ContentUpdateType
    {
        UPDATE_NORMAL,
        SKIP,
        FILE_UPDATED
    }
}
