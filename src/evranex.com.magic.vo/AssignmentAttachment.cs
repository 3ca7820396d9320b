/*
 * An attachment URL together with an IsDirty flag.
 */
namespace evranex.com.magic.vo
{
    public class AssignmentAttachment
    {
        public string URL { get; set; }
        public bool IsDirty { get; set; }
    }
}
