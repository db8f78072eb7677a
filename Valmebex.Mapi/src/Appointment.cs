/*
 * A message tagged APPOINTMENT whose display columns show subject, recurrence pattern and start
 * date; EndDate and Location are stored but appear in no column.
 */
using System;

namespace Valmebex.Mapi
{
    public class Appointment:Message
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string RecurrencePattern { get; set; }
        public string Location { get; set; }

        public Appointment()
        {
            // Overrides the MAIL type that the base constructor has already set.
            this.Type = MessageType.APPOINTMENT;
        }

        public override string Column1String
        {
            get
            {
                return Subject;
            }
        }

        public override string Column2String
        {
            get
            {
                return RecurrencePattern; 
            }
        }

        public override string Column3String
        {
            get
            {
                return StartDate;
            }
        }

    }


}
