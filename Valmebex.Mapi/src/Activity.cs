/*
 * A message whose constructor tags it ACTIVITY and whose three display columns show subject, entry
 * type and entry date, in place of the base class's sender, subject and received date.
 */
using System;

namespace Valmebex.Mapi
{
    public class Activity: Message
    {

        /// <summary>
        /// The type of activity.
        /// </summary>
        public string EntryType { get; set; }

        /// <summary>
        /// The date of the activity.
        /// </summary>
        public string EntryDate { get; set; }

        public Activity()
        {
            // The base constructor runs first and sets MAIL, so this line replaces that default.
            this.Type = MessageType.ACTIVITY;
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
                return EntryType;
            }
        }

        public override string Column3String
        {
             get
            { 
                return EntryDate;
            }
      }
    }

}
