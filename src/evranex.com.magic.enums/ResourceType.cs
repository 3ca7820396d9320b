/*
 * Eight resource kinds; NONE is zero, Product.ResourceType's default.
 */
namespace evranex.com.magic.enums
{
    public enum ResourceType
    {
        NONE,
        TEACHERS_SCHOOL,
        REPLACE,
        ADD,
        RESTRICT,
        free,
        premium,
        Product
    }
}
