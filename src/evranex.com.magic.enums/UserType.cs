/*
 * Two user roles; LEARNER is zero; Errors.GetMessage accepts one.
 */
namespace evranex.com.magic.enums
{
    public enum UserType
    {
        LEARNER,
        TEACHER
    }
}
