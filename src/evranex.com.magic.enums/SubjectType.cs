/*
 * Seven subject categories, numbered 0 to 6 in the order listed.
 */
namespace evranex.com.magic.enums
{
    public enum SubjectType
    {
        SUBJECT_TYPE_LANGUAGE_ARTS,
        SUBJECT_TYPE_SCIENCE,
        SUBJECT_TYPE_MATHS,
        SUBJECT_TYPE_GENERAL_KNOWLEDGE,
        SUBJECT_TYPE_SOCIAL_STUDIES,
        SUBJECT_TYPE_HEALTH_SPORTS,
        SUBJECT_TYPE_OTHERS
    }
}
