/*
 * A message tagged CONTACT whose display columns show subject, email address and company instead
 * of the base class's sender, subject and date.
 */
using System;

namespace Valmebex.Mapi
{
    public class Contact:Message
    {
        public string Company { get; set; }

        public string EmailAddress { get; set; }

        public Contact()
        {
            // The base constructor runs first and sets MAIL; this replaces it.
            this.Type = MessageType.CONTACT;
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
                return EmailAddress;
            }
        }


        public override string Column3String
        {
            get
            {
                return Company;
            }
        }
    }
}
