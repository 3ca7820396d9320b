/*
 * One assignment's details: identifiers, title, description, due and status strings, and teacher
 * display fields, plus a TinCanTransaction and an AssignmentResponseVO.
 */
namespace evranex.com.magic.vo
{
    public class AssignmentDetailVO
    {
        public string ID { get; set; }
        public string ProductID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string DueOn { get; set; }
        public string DueStatus { get; set; }
        public string StatusValue { get; set; }
        public string TeacherProfileImagePath { get; set; }
        public bool TeacherProfilepictureAdded { get; set; }
        public string TeacherFirstName { get; set; }
        public string TeacherUserName { get; set; }
        /// <summary>
        /// Null until assigned; no default instance is created, unlike
        /// AssignmentResponseVO.Attachments.
        /// </summary>
        public TinCanTransaction TinCanTransactionInfo { get; set; }
        public AssignmentResponseVO Response { get; set; }
    }
}
