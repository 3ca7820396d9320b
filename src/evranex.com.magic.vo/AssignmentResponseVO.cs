/*
 * A response to an assignment: status, text, dates and attached files.
 */
using System;
using System.Collections.Generic;

namespace evranex.com.magic.vo
{
    public class AssignmentResponseVO
    {
        public string Status { get; set; }
        public string ResponseText { get; set; }
        public string SubmittedDate { get; set; }
        /// <summary>
        /// A DateTime defaulting to DateTime.MinValue, while SubmittedDate is a string.
        /// </summary>
        public DateTime ModifiedDate { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public List<AssignmentAttachment> Attachments { get; set; } = new List<AssignmentAttachment>();
    }
}
