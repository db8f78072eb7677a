/*
 * A task message that adds a numeric status and a due date, shown as subject, status text and due
 * date columns.
 */
using System;

namespace Valmebex.Mapi
{
    public class Task : Message
    {
        public Task()
        {
            this.Type = Message.MessageType.TASK;
        }

        public int Status { get; set; }
        public String DueDate { get; set; }

        private string[] TaskStatusStrings = { "Not Started", "In Progress", "Completed", "Waiting", "Deferred" };

        public override string Column1String
        {
            get { return Subject; }
        }

        public override string Column2String
        {
            // Status indexes the five strings, so 2 shows "Completed"; values outside 0–4 throw
            // IndexOutOfRangeException.
            get { return TaskStatusStrings[Status]; }
        }

        public override string Column3String
        {
            get { return DueDate; }
        }
    }
}
