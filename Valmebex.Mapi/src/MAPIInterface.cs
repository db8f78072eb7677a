/*
 * Drives a separate MAPI back-end process by sending it text commands over one IPC pipe client and
 * turning its replies into return codes, folder and message lists, message bodies and restore
 * progress reports. Each public operation builds a request from the version string, the numeric
 * command and its fields, each followed by the 0x1c separator, then sends it and reads one or more
 * reply packets. A reply packet either starts with a marker (FOLDERS, MESSAGES, STATUS,
 * NUMBER_MESSAGES, BODY_CONTENT) and carries data, or is a bare integer return code that ends the
 * exchange. Start has to bring the back end up and connect before commands can be exchanged;
 * Shutdown, ForceShutdown and the finalizer stop it. All operations use the same pipe client and
 * take no lock, so one request and its replies must finish before the next request begins.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Mapi
{
	/// <summary>
	/// Every operation returns an int code: either one of the constants below or an integer parsed
	/// from the back end's final reply text, with MAPI_RC_FAILURE used whenever no reply is read or
	/// an exception is caught.
	/// </summary>
	public class MAPIInterface
	{
        /// <summary>
        /// Sent as the first field of every request this class builds, ahead of the command number.
        /// </summary>
        public const string VRML_STRING = "07010300";

		/// <summary>
		/// ASCII file-separator control character; each field this class appends is followed by
		/// one, so a request ends with a separator rather than a bare value.
		/// </summary>
		public const char FIELD_SEPARATOR = '\x1c';

        /// <summary>
        /// Returned as soon as Send or Receive reports it, in the methods that check for it,
        /// without reading any further reply.
        /// </summary>
        public const int MAPI_RC_TIMEOUT_EXCEEDED = -2;
		/// <summary>
		/// Starting value of rc in every operation, and the value set when a reply buffer is null
		/// or an exception is caught.
		/// </summary>
		public const int MAPI_RC_FAILURE = -1;
		public const int MAPI_RC_SUCCESS = 0;
		/// <summary>
		/// Codes from 2101 upward are not assigned anywhere in this class; they can only reach a
		/// caller as integers parsed from back-end reply text.
		/// </summary>
		public const int MAPI_RC_LOADLIBRARY_ERROR = 2101;
		public const int MAPI_RC_INITIALIZE_ERROR = 2102;
		public const int MAPI_RC_PROFILE_ALREADY_EXISTS = 2103;
		public const int MAPI_RC_PROFILE_CREATE_FAILED = 2104;
		public const int MAPI_RC_LOGON_FAILED = 2105;
		public const int MAPI_RC_ONE_PROVIDER_FAILURE = 2106;
		public const int MAPI_RC_NETWORK_ERROR = 2107;
		public const int MAPI_RC_UNKNOWN_ERROR = 2108;
		public const int MAPI_RC_MESSAGE_SERVICE_NOT_FOUND = 2109;
		public const int MAPI_RC_PARTIAL_COMPLETION = 2110;
		public const int MAPI_RC_NOT_ENOUGH_RESOURCE = 2111;

        /// <summary>
        /// Static but not const, so it can be changed at run time; restore progress text replaces
        /// this prefix with RECOVERABLE_ITEMS_FOLDER_NAME, e.g.
        /// "NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX\Deletions" is shown as "Recoverable
        /// Items\Deletions".
        /// </summary>
        public static string NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX = "NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX";
        public static string RECOVERABLE_ITEMS_FOLDER_NAME = "Recoverable Items";

        /// <summary>
        /// Markers are matched against the start of a reply packet; most methods compare
        /// case-sensitively, while EnumerateFolderMessages ignores case.
        /// </summary>
        public const string NUMBER_MESSAGES_MARKER = "NUMBER_MESSAGES";
        public const string MESSAGES_MARKER = "MESSAGES";
        public const string FOLDERS_MARKER = "FOLDERS";
        public const string STATUS_MARKER = "STATUS";
        public const string BODY_CONTENT_MARKER = "BODY_CONTENT";

        /// <summary>
        /// The integer value of each member is written as the second request field, so the numbers
        /// have to match what the back end expects and must not be renumbered.
        /// </summary>
        private enum Command : int
		{
			RESTORE_MAILBOX_COMMAND = 1,
            RESTORE_MAILBOX_PST_COMMAND = 2,
            SET_PROFILE_COMMAND = 3,
            ENUMERATE_MAILBOX_FOLDERS_COMMAND = 4,
            ENUMERATE_PST_FOLDERS_COMMAND = 5,
            ENUMERATE_PUBLIC_FOLDERS_COMMAND = 6,
            ENUMERATE_MAILBOX_MESSAGES_COMMAND = 7,
            ENUMERATE_PST_MESSAGES_COMMAND = 8,
            ENUMERATE_PUBLIC_MESSAGES_COMMAND = 9,
            RESTORE_MAILBOX_FILE_COMMAND = 10,
            RESTORE_MAILBOX_MESSAGES_COMMAND = 11,
            RESTORE_PUBFOLDER_MAILBOX_MESSAGES_COMMAND = 12,
            RESTORE_PST_MESSAGES_COMMAND = 13,
            RESTORE_PUBFOLDER_PST_MESSAGES_COMMAND = 14,
            GET_MESSAGE_CONTENT_COMMAND = 15,
            GET_PUBFOLDER_MESSAGE_CONTENT_COMMAND = 16,
			CREATE_NEW_MBX_FOLDER_COMMAND = 17,
			CREATE_NEW_PST_FOLDER_COMMAND = 18,
			SAVE_MESSAGE_ATTACHMENTS_COMMAND = 19,
			SAVE_PUB_FOLDER_MSG_ATTACHMENTS_COMMAND = 20,
			GET_PST_DISPLAY_NAME_COMMAND = 21,
			GET_NUMBER_MAILBOX_MESSAGES_COMMAND = 22,
			DELETE_FOLDER_COMMAND = 23,
		}

		public delegate void RestoreMessageStatus(string folder, int number, string msgbuf);

        /// <summary>
        /// Created once in the constructor and shared by every operation; Start closes and
        /// reconnects it when it launches a new back end.
        /// </summary>
        private IPCPipeClient pipeClient; 

		/// <summary>
		/// Only creates the pipe client; no back end is started and no connection is made until
		/// Start is called.
		/// </summary>
		public MAPIInterface()
		{
            Tm.TraceEnter(Tm.TraceFm);
            
            Tm.TraceInformation(Tm.TraceFm, "Creating IPC Pipe Client");
            pipeClient = new IPCPipeClient();

            Tm.TraceReturn(Tm.TraceFm);
		}

        /// <summary>
        /// Runs at garbage collection on the finalizer thread and stops the back end through
        /// Shutdown if the monitor still reports it running.
        /// </summary>
        ~MAPIInterface()
        {
            Tm.TraceEnter(Tm.TraceFm);

            Shutdown();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Starts the back end with the given trace file and flags and connects to it, but only
        /// when the monitor reports it is not already running; otherwise nothing changes and the
        /// existing connection stays in use.
        /// </summary>
        public void Start(string traceFile, string traceFlags)
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (!MapiMonitor.IsMAPIBackEndRunning())
            {
                // The previous connection is closed before the new back end is started, so Connect
                // afterwards opens a fresh pipe to it.
                if (pipeClient != null)
                {
                    pipeClient.Close();
                }

                Tm.TraceInformation(Tm.TraceFm, "Starting MAPI Back End");
                pipeClient.StartBackEnd(traceFile, traceFlags);

                Tm.TraceInformation(Tm.TraceFm, "Connectiong to MAPI Back End");
                // Connecting has to follow StartBackEnd, since the pipe belongs to the process
                // just started.
                pipeClient.Connect();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Asks the running back end to stop through StopBackEnd; when the monitor reports it is
        /// not running the call does nothing.
        /// </summary>
        public void Shutdown()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (MapiMonitor.IsMAPIBackEndRunning())
            {
                pipeClient.StopBackEnd();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Same running check as Shutdown, but ends the back end through CloseBackEnd instead of
        /// StopBackEnd.
        /// </summary>
        public void ForceShutdown()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (MapiMonitor.IsMAPIBackEndRunning())
            {
                pipeClient.CloseBackEnd();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Request fields are command 3, the Exchange version, profile name, server and mailbox;
        /// one reply is read and parsed as the return code, e.g. reply "0" gives MAPI_RC_SUCCESS
        /// and "2104" gives MAPI_RC_PROFILE_CREATE_FAILED.
        /// </summary>
        public int SetProfile(int exchangeVersion,
            string name, 
            string server, 
            string mailbox)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = MAPI_RC_FAILURE;

            try
            {
                StringBuilder msg = new StringBuilder();
                msg.Append(VRML_STRING);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(((int)Command.SET_PROFILE_COMMAND));
                msg.Append(FIELD_SEPARATOR);
                msg.Append(exchangeVersion);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(name);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(server);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(mailbox);
                msg.Append(FIELD_SEPARATOR);

                Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");
                pipeClient.Send(msg.ToString().ToCharArray());

                Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");
                char[] rxBuffer = null;
                int mapirc = -1;
                // The code written to mapirc is not used here; the result comes entirely from the
                // text of the reply.
                int bytesRead = pipeClient.Receive(out rxBuffer, out mapirc);
                Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);

                if (bytesRead > 0 && rxBuffer != null)
                {
                    // A reply that is not an integer makes Int32.Parse throw, and the catch below
                    // turns that into MAPI_RC_FAILURE.
                    rc = Int32.Parse(new string(rxBuffer));
                }
                else
                {
                    rc = MAPI_RC_FAILURE;
                }

                Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                rc = MAPI_RC_FAILURE;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

        /// <summary>
        /// Lists the folders of a PST file or a server mailbox; folders arrive in one or more
        /// FOLDERS packets and are appended to list until a bare return code ends the stream, so
        /// the list may hold several chunks.
        /// </summary>
        public int EnumerateFolders(Mailbox mailbox,
            MapiFilter filter,
            out List<MailboxFolder> list)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = MAPI_RC_FAILURE;

            try
            {
                StringBuilder msg = new StringBuilder();
                msg.Append(VRML_STRING);
                msg.Append(FIELD_SEPARATOR);

                // A non-null PstPath selects the PST command, which sends only the PST path and a
                // trailing "0"; otherwise the server DN, mailbox DN, alias and RDB flag are sent.
                if (mailbox.PstPath != null)
                {
                    msg.Append(((int)Command.ENUMERATE_PST_FOLDERS_COMMAND));
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(mailbox.PstPath);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append("0");
                    msg.Append(FIELD_SEPARATOR);
                }
                else
                {
                    msg.Append(((int)Command.ENUMERATE_MAILBOX_FOLDERS_COMMAND));
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(mailbox.ServerDN);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(mailbox.MailboxDN);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(mailbox.Alias);
                    msg.Append(FIELD_SEPARATOR);
                    // The boolean is sent as "1" or "0", the same encoding every mailbox request
                    // in this class uses.
                    msg.Append(mailbox.InRDB ? "1" : "0");
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append("0");
                    msg.Append(FIELD_SEPARATOR);
                }

                // Created before sending so that timeout returns hand back an empty list; only the
                // catch sets list to null.
                list = new List<MailboxFolder>();

                Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");

                // Send's code seeds the loop: -2 returns at once, any other non-zero value skips
                // the loop and is returned with an empty list.
                rc = pipeClient.Send(msg.ToString().ToCharArray());
                if (rc == MAPI_RC_TIMEOUT_EXCEEDED)
                {
                    Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
                    return rc;
                }
                
                Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");

                // Continues only while Receive reports success, so a non-zero Receive code after a
                // FOLDERS chunk ends the loop with that code.
                while (rc == MAPI_RC_SUCCESS)
                {
                    char[] rxBuffer = null;
                    int bytesRead = pipeClient.Receive(out rxBuffer, out rc);
                    Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);
                    if (rc == MAPI_RC_TIMEOUT_EXCEEDED)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
                        return rc;
                    }

                    // FOLDERS is 7 characters, so a reply of 7 characters or fewer, such as "0" or
                    // "2105", is taken as the final return code; longer replies must start with
                    // the marker.
                    if (rxBuffer != null && rxBuffer.Length > FOLDERS_MARKER.Length)
                    {
                        String prefix = new String(rxBuffer, 0, FOLDERS_MARKER.Length);
                        if (String.Compare(FOLDERS_MARKER, prefix) == 0)
                        {
                            List<MailboxFolder> folderChunk = new List<MailboxFolder>();
                            // The filter is handed to the parser, so any filtering of folders
                            // happens there and not in this loop.
                            folderChunk = FolderParser.Parse(rxBuffer, filter);
                            // Links each parsed folder back to the mailbox it was enumerated from
                            // before it is added to the result.
                            folderChunk.ForEach((folder) =>
                            {
                                folder.Mailbox = mailbox;
                            });

                            list.AddRange(folderChunk);
                            Tm.TraceInformation(Tm.TraceFm,
                                "receive {0} folders from backend",
                                folderChunk.Count);
                            continue;
                        }
                        else
                        {
                            // A long reply without the FOLDERS prefix stops the enumeration and
                            // returns the code from Receive, keeping the folders gathered so far.
                            Tm.TraceInformation(Tm.TraceFm, "parse folder error, rc = {0}", rc);
                            Tm.TraceReturn(Tm.TraceFm);
                            return rc;
                        }
                    }
                    else if (rxBuffer == null)
                    {
                        rc = MAPI_RC_FAILURE;
                        break;
                    }
                    else
                    {
                        // Short reply is the back end's final return code for the whole
                        // enumeration.
                        rc = Int32.Parse(new string(rxBuffer));
                        break;
                    }
                }
                Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                list = null;
                rc = MAPI_RC_FAILURE;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

        /// <summary>
        /// Counts the messages in one folder, optionally filtered; only the mailbox form of the
        /// request is built, so the PstPath of the mailbox is not consulted.
        /// </summary>
        public int GetNumberFolderMessages(Mailbox mailbox,
            MailboxFolder folder,
            MapiFilter filter,
            out long numberMessages)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = MAPI_RC_FAILURE;
            // Set before anything else so every return path, including timeouts and exceptions,
            // leaves a defined count of 0 unless a NUMBER_MESSAGES reply is parsed.
            numberMessages = 0;

            try
            {
                StringBuilder msg = new StringBuilder();
                msg.Append(VRML_STRING);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(((int)Command.GET_NUMBER_MAILBOX_MESSAGES_COMMAND));
                msg.Append(FIELD_SEPARATOR);
                msg.Append(mailbox.ServerDN);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(mailbox.MailboxDN);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(mailbox.Alias);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(mailbox.InRDB ? "1" : "0");
                msg.Append(FIELD_SEPARATOR);
                msg.Append(folder.Path);
                msg.Append(FIELD_SEPARATOR);
                msg.Append("0");
                msg.Append(FIELD_SEPARATOR);
                msg.Append("0");
                msg.Append(FIELD_SEPARATOR);
                
                // Filter fields are appended after the two "0" fields, so the back end finds them
                // at the end of the request.
                if (filter != null)
                {
                    filter.AddFilterFields(msg);
                }

                Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");
                rc = pipeClient.Send(msg.ToString().ToCharArray());
                if (rc == MAPI_RC_TIMEOUT_EXCEEDED)
                {
                    Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
                    return rc;
                }

                Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");
                char[] rxBuffer = null;
                int bytesRead = pipeClient.Receive(out rxBuffer, out rc);
                Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);
                if (rc == MAPI_RC_TIMEOUT_EXCEEDED)
                {
                    Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
                    return rc;
                }

                // NUMBER_MESSAGES is 15 characters; a reply of 15 characters or fewer is parsed as
                // the return code, while a longer reply without the marker leaves rc as Receive
                // reported it and the count at 0.
                if (rxBuffer != null && rxBuffer.Length > NUMBER_MESSAGES_MARKER.Length)
                {
                    String prefix = new String(rxBuffer, 0, NUMBER_MESSAGES_MARKER.Length);
                    if (String.Compare(NUMBER_MESSAGES_MARKER, prefix) == 0)
                    {
                        numberMessages = MessageParser.ParseNumberMessages(rxBuffer);
                        Tm.TraceInformation(Tm.TraceFm, "Number of messages {0}", numberMessages);

                        Tm.TraceInformation(Tm.TraceFm, "Receiving command rc...");
                        // The count packet is followed by a separate reply carrying the return
                        // code, so a second Receive is needed.
                        bytesRead = pipeClient.Receive(out rxBuffer, out rc);
                        Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);
                        if (rc == MAPI_RC_TIMEOUT_EXCEEDED)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
                            return rc;
                        }

                        // When this second reply is empty or null, rc keeps the code Receive
                        // wrote.
                        if (bytesRead > 0 && rxBuffer != null)
                        {
                            rc = Int32.Parse(new string(rxBuffer));
                        }
                    }
                }
                else if (rxBuffer == null)
                {
                    // A null reply counts as failure even if Receive reported success.
                    rc = MAPI_RC_FAILURE;
                }
                else
                {
                    rc = Int32.Parse(new string(rxBuffer));
                }

                Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                rc = MAPI_RC_FAILURE;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

        /// <summary>
        /// Fetches the message list of one folder, optionally filtered, from a PST file or mailbox;
        /// replies are read as UTF-8 bytes, STATUS packets are consumed until a MESSAGES packet or
        /// a return code arrives, and on success the list is also stored on folder.Messages.
        /// </summary>
        public int EnumerateFolderMessages(Mailbox mailbox,
            MailboxFolder folder,
            MapiFilter filter,
            out List<Message> list)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // UTF-16 decoder used to turn the converted byte arrays into chars for marker checks
            // and parsing.
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] rxBuf = null;
            char[] chArray = null;
            byte[] tempArray = null;

            int rc = MAPI_RC_FAILURE;

            try
            {
                StringBuilder msg = new StringBuilder();
                msg.Append(VRML_STRING);
                msg.Append(FIELD_SEPARATOR);

                if (mailbox.PstPath != null)
                {
                    msg.Append(((int)Command.ENUMERATE_PST_MESSAGES_COMMAND));
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(mailbox.PstPath);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(folder.Path);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append("0");
                    msg.Append(FIELD_SEPARATOR);
                }
                else
                {
                    msg.Append(((int)Command.ENUMERATE_MAILBOX_MESSAGES_COMMAND));
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(mailbox.ServerDN);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(mailbox.MailboxDN);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(mailbox.Alias);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(mailbox.InRDB ? "1" : "0");
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(folder.Path);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append("0");
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append("0");
                    msg.Append(FIELD_SEPARATOR);
                }

                if (filter != null)
                {
                    filter.AddFilterFields(msg);
                }

                // Created before sending so timeout returns give an empty list; the catch sets it
                // to null.
                list = new List<Message>();

                Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");

                rc = pipeClient.Send(msg.ToString().ToCharArray());
                if (rc == MAPI_RC_TIMEOUT_EXCEEDED)
                {
                    Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
                    return rc;
                }
                
                Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");

                bool done = false;
                int bytesRead = 0;
                // Each pass reads one packet; done is set by a MESSAGES packet, a STATUS packet
                // whose parse reports the last status, a bare return code or a null buffer.
                while (!done)
                {
                    bytesRead = pipeClient.Receive(out rxBuf, out rc);
                    if (rc == MAPI_RC_TIMEOUT_EXCEEDED)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
                        return rc;
                    }

                    Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);

                    if (rxBuf != null)
                    {
                        // Converts only the bytesRead valid bytes from UTF-8 to UTF-16 so the
                        // packet can be checked as text.
                        tempArray = Encoding.Convert(
                            Encoding.UTF8,
                            Encoding.Unicode, rxBuf, 0, bytesRead);

                        chArray = encoding.GetChars(tempArray, 0, tempArray.Length);

                        String msgBuf = new String(chArray, 0, chArray.Length);

                        // The final true makes this comparison ignore case, unlike the marker
                        // checks in the other methods.
                        if (String.Compare(MESSAGES_MARKER, 0, msgBuf, 0, MESSAGES_MARKER.Length, true) == 0)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Received MESSAGE packet, parse into MessageList...");
                            int contentLength = 0;
                            int index = 0;
                            int headerLength = 0;
                            int charSet = 0;
                            String strMsg = new String(chArray);
                            byte[] contentBuf = null;

                            // The packet header gives the character set and the total byte length
                            // of the message data that follows.
                            MessageParser.ParseMessageSize(chArray, out charSet, out contentLength);

                            // Ignore metadata in packet stream
                            for (int i = 0; i < 3; i++)
                            {
                                // Moves past the first three separators of the header; the search
                                // starts one position after the previous hit, so a separator at
                                // position 0 would not be counted.
                                index = strMsg.IndexOf(FIELD_SEPARATOR, index + 1);
                            }
                            index++;

                            // Number of data bytes carried in this first packet, leaving out the
                            // packet's last byte; e.g. bytesRead 120 with the third separator at
                            // 17 gives index 18 and headerLength 120 - 18 - 1 = 101.
                            headerLength = bytesRead - index - 1;
                            // One byte larger than the data, with the extra byte set to 0 after
                            // the copied content.
                            contentBuf = new byte[contentLength + 1];
                            contentBuf[contentLength] = 0;
                            Array.Copy(rxBuf, index, contentBuf, 0, headerLength);

                            // When the data is longer than the first packet, further packets are
                            // appended at the running offset, each minus its last byte; e.g.
                            // contentLength 300 after 101 bytes leaves 199, a 150-byte packet adds
                            // 149 and leaves 50, and a 51-byte packet finishes it.
                            if (headerLength < contentLength)
                            {
                                // Message contents greater then rxBuf in packet stream
                                int remaining = contentLength - headerLength;
                                int start = headerLength;
                                while (remaining > 0)
                                {
                                    // These continuation reads do not check rc, so the byte count
                                    // alone drives the loop.
                                    bytesRead = pipeClient.Receive(out rxBuf, out rc);
                                    Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);

                                    headerLength = bytesRead - 1;
                                    Array.Copy(rxBuf, 0, contentBuf, start, headerLength);
                                    start = start + headerLength;
                                    remaining = remaining - headerLength;
                                }
                            }

                            // Only the contentLength data bytes are decoded, so the zero byte at
                            // the end of contentBuf is not passed to the parser.
                            tempArray = Encoding.Convert(
                                Encoding.UTF8,
                                Encoding.Unicode, contentBuf, 0, contentLength);

                            chArray = encoding.GetChars(tempArray, 0, tempArray.Length);

                            // The parser receives the character set from the header and the
                            // folder, and its result replaces the empty list created earlier.
                            list = MessageParser.Parse(chArray, charSet, folder);

                            Tm.TraceInformation(Tm.TraceFm, "Receiving command rc...");
                            // After the message data the back end sends a separate return-code
                            // reply, read here with the char overload of Receive.
                            bytesRead = pipeClient.Receive(out chArray, out rc);
                            if (rc == MAPI_RC_TIMEOUT_EXCEEDED)
                            {
                                Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
                                return rc;
                            }

                            Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);

                            if (bytesRead > 0 && chArray != null)
                            {
                                rc = Int32.Parse(new string(chArray));
                            }

                            Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);

                            // Stored on the folder only when the final code is success; the parsed
                            // list is returned through list either way.
                            if (rc == MAPI_RC_SUCCESS)
                            {
                                folder.Messages = list;
                            }

                            done = true;
                        }
                        else if (String.Compare(STATUS_MARKER, 0, msgBuf, 0, STATUS_MARKER.Length, true) == 0)
                        {
                            string folderPath;
                            int messagesEnumerated;
                            MessageParser.MessageStatusType messagesStatus;
                            // Status packets only update done; the folder path, count and status
                            // they carry are not used here.
                            MessageParser.ParseStatus(chArray,
                                out folderPath, 
                                out messagesEnumerated, 
                                out done,
                                out messagesStatus);
                        }
                        else
                        {
                            // We are done
                            done = true;
                            // Any reply that is neither MESSAGES nor STATUS is the back end's
                            // return code and ends the exchange; non-numeric text throws and
                            // becomes MAPI_RC_FAILURE.
                            rc = Int32.Parse(new string(chArray));
                        }
                    }
                    else
                    {
                        // A null packet ends the exchange as failure.
                        done = true;
                        rc = MAPI_RC_FAILURE;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                list = null;
                rc = MAPI_RC_FAILURE;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

        /// <summary>
        /// Copies the listed messages from a source folder to a destination mailbox or PST folder,
        /// then reads STATUS packets, reporting progress through msgProgress and adding restored
        /// counts to totalRestored until a final return code arrives.
        /// </summary>
        public int RestoreFolderMessages(Mailbox srcMailbox,
            MailboxFolder srcFolder,
            Mailbox destMailbox,
            MailboxFolder destFolder,
            bool restoreAsUnread,
            List<Message> messages,
            IProgress<MessageCopyStatus> msgProgress,
            out int totalRestored)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = MAPI_RC_FAILURE;

            try
            {
                StringBuilder msg = new StringBuilder();
                msg.Append(VRML_STRING);
                msg.Append(FIELD_SEPARATOR);

                // Destination type picks the command; the source is always written as a server
                // mailbox with DNs, alias, RDB flag and folder path.
                if (destMailbox.PstPath != null)
                {
                    msg.Append(((int)Command.RESTORE_PST_MESSAGES_COMMAND));
                }
                else
                {
                    msg.Append(((int)Command.RESTORE_MAILBOX_MESSAGES_COMMAND));
                }
                msg.Append(FIELD_SEPARATOR);

                // Mailbox or PST file to restore
                msg.Append(srcMailbox.ServerDN);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(srcMailbox.MailboxDN);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(srcMailbox.Alias);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(srcMailbox.InRDB ? "1" : "0");
                msg.Append(FIELD_SEPARATOR);
                msg.Append(srcFolder.Path);
                msg.Append(FIELD_SEPARATOR);

                // Destination DNs and alias are sent only for a mailbox destination; for a PST
                // destination the PST path is sent after the folder instead.
                if (destMailbox.PstPath == null)
                {
                    // Destination Mailbox
                    msg.Append(destMailbox.ServerDN);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(destMailbox.MailboxDN);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(destMailbox.Alias);
                    msg.Append(FIELD_SEPARATOR);
                }

                // Destination folder
                if (String.IsNullOrEmpty(destFolder.Path))
                {
                    // An empty or null destination path is sent as a single backslash, so the
                    // field is never empty.
                    msg.Append(@"\");
                }
                else
                {
                    msg.Append(destFolder.Path);
                }
                msg.Append(FIELD_SEPARATOR);

                if (destMailbox.PstPath != null)
                {
                    msg.Append(destMailbox.PstPath);
                    msg.Append(FIELD_SEPARATOR);
                }

                // Sent as "1" or "0", followed by a constant "0" field.
                if (restoreAsUnread)
                {
                    msg.Append("1");
                }
                else
                {
                    msg.Append("0");
                }
                msg.Append(FIELD_SEPARATOR);
                msg.Append("0");
                msg.Append(FIELD_SEPARATOR);
                // The message count precedes the per-message fields so the back end knows how many
                // EntryID and SearchKey pairs follow; e.g. two messages add "2" and then four
                // fields.
                msg.Append(messages.Count.ToString());
                msg.Append(FIELD_SEPARATOR);

                foreach (Message m in messages)
                {
                    msg.Append(m.EntryID);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(m.SearchKey);
                    msg.Append(FIELD_SEPARATOR);
                }

                Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");
                // msgProgress has to be non-null once a STATUS packet arrives, since Report is
                // called on it directly; an exception here is caught and returns failure with
                // totalRestored 0.
                pipeClient.Send(msg.ToString().ToCharArray());

                Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");
                char[] rxBuf = null;
                bool done = false;
                totalRestored = 0;
                int bytesRead = 0;
                int mapiRc = -1;
                // Holds the last progress text reported, so identical consecutive status messages
                // are reported only once.
                string prevStatusMsg = string.Empty;
                while (!done)
                {
                    // The code written to mapiRc is not used; the outcome is read from the reply
                    // text.
                    bytesRead = pipeClient.Receive(out rxBuf, out mapiRc);

                    Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);

                    // STATUS is 6 characters; a longer reply without the marker is skipped and the
                    // loop reads the next packet, while a reply of 6 characters or fewer is parsed
                    // as the return code.
                    if (rxBuf != null && rxBuf.Length > STATUS_MARKER.Length)
                    {
                        String prefix = new String(rxBuf, 0, STATUS_MARKER.Length);
                        if (String.Compare(STATUS_MARKER, prefix) == 0)
                        {
                            string folder;
                            int numberMessagesRestored;
                            MessageParser.MessageStatusType messagesRestoredStatus;

                            MessageParser.ParseStatus(rxBuf, 
                                out folder, 
                                out numberMessagesRestored, 
                                out done, 
                                out messagesRestoredStatus);

                            // Only the status marked as the last one counts towards totalRestored,
                            // and only when its status is SUCCESS; it is followed by one more
                            // reply carrying the return code.
                            if (done)
                            {
                                if (messagesRestoredStatus == MessageParser.MessageStatusType.SUCCESS)
                                {
                                    totalRestored += numberMessagesRestored;
                                }

                                // If this reply is empty or null, rc stays at MAPI_RC_FAILURE even
                                // though the final status arrived.
                                bytesRead = pipeClient.Receive(out rxBuf, out mapiRc);

                                if (bytesRead > 0 && rxBuf != null)
                                {
                                    rc = Int32.Parse(new string(rxBuf));
                                }
                            }

                            // The folder name is changed only for display, e.g. a path beginning
                            // with the non-IPM prefix is shown under "Recoverable Items".
                            string tempFolder = folder;
                            if (folder.StartsWith(NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX))
                            {
                                tempFolder = tempFolder.Replace(NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX, RECOVERABLE_ITEMS_FOLDER_NAME);
                            }

                            string tempBuf = String.Format(
                                "STATUS - folder: {0} number messages restored: {1}. isLastStatus: {2}",
                                tempFolder, numberMessagesRestored, done);
                            Tm.TraceInformation(Tm.TraceFm, tempBuf);

                            tempBuf = String.Format("Restore messages : folder {0}, number messages restored: {1}. {2}",
                                tempFolder, numberMessagesRestored, done ? "Done" : "...");

                            // Ordinal-style string comparison against the previous text; an exact
                            // repeat of the last report is skipped.
                            if (string.Compare(tempBuf, prevStatusMsg) != 0)
                            {
                                msgProgress.Report(new MessageCopyStatus(tempFolder, numberMessagesRestored, tempBuf));
                                prevStatusMsg = tempBuf;
                            }
                        }
                    }
                    else if (rxBuf == null)
                    {
                        done = true;
                        rc = MAPI_RC_FAILURE;
                    }
                    else
                    {
                        // Short non-status reply is the final return code and ends the loop.
                        done = true;
                        rc = Int32.Parse(new string(rxBuf));
                    }
                }
                Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                rc = MAPI_RC_FAILURE;
                totalRestored = 0;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

        /// <summary>
        /// Restores a whole source folder, optionally filtered, to a mailbox or PST destination;
        /// the request matches RestoreFolderMessages except for the command numbers and that filter
        /// fields replace the message list.
        /// </summary>
        public int RestoreMailboxMessages(Mailbox srcMailbox,
            MailboxFolder srcFolder,
            Mailbox destMailbox,
            MailboxFolder destFolder,
            MapiFilter filter,
            bool restoreAsUnread,
            IProgress<MessageCopyStatus> msgProgress,
            out int totalRestored)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = MAPI_RC_FAILURE;

            try
            {
                StringBuilder msg = new StringBuilder();
                msg.Append(VRML_STRING);
                msg.Append(FIELD_SEPARATOR);

                // Destination type picks between the two whole-folder restore commands.
                if (destMailbox.PstPath != null)
                {
                    msg.Append(((int)Command.RESTORE_MAILBOX_PST_COMMAND));
                }
                else
                {
                    msg.Append(((int)Command.RESTORE_MAILBOX_COMMAND));
                }
                msg.Append(FIELD_SEPARATOR);

                // Mailbox or PST file to restore
                msg.Append(srcMailbox.ServerDN);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(srcMailbox.MailboxDN);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(srcMailbox.Alias);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(srcMailbox.InRDB ? "1" : "0");
                msg.Append(FIELD_SEPARATOR);
                msg.Append(srcFolder.Path);
                msg.Append(FIELD_SEPARATOR);

                if (destMailbox.PstPath == null)
                {
                    // Destination Mailbox
                    msg.Append(destMailbox.ServerDN);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(destMailbox.MailboxDN);
                    msg.Append(FIELD_SEPARATOR);
                    msg.Append(destMailbox.Alias);
                    msg.Append(FIELD_SEPARATOR);
                }

                // Destination folder
                if (String.IsNullOrEmpty(destFolder.Path))
                {
                    msg.Append(@"\");
                }
                else
                {
                    msg.Append(destFolder.Path);
                }
                msg.Append(FIELD_SEPARATOR);

                if (destMailbox.PstPath != null)
                {
                    msg.Append(destMailbox.PstPath);
                    msg.Append(FIELD_SEPARATOR);
                }

                if (restoreAsUnread)
                {
                    msg.Append("1");
                }
                else
                {
                    msg.Append("0");
                }
                msg.Append(FIELD_SEPARATOR);
                msg.Append("0");
                msg.Append(FIELD_SEPARATOR);

                // Filter fields are appended last, after the unread flag and the constant "0"
                // field.
                if (filter != null)
                {
                    filter.AddFilterFields(msg);
                }

                Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");
                pipeClient.Send(msg.ToString().ToCharArray());

                Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");
                char[] rxBuf = null;
                bool done = false;
                totalRestored = 0;
                int bytesRead = 0;
                int mapiRc = -1;
                // Loops until a reply that is not a STATUS packet arrives; a STATUS packet marked
                // as last does not stop the loop.
                while (true)
                {
                    bytesRead = pipeClient.Receive(out rxBuf, out mapiRc);
                    String msgBuf = new String(rxBuf);

                    Tm.TraceInformation(Tm.TraceFm, "bytes read: {0} {1}", bytesRead, msgBuf);

                    if (rxBuf == null)
                    {
                        rc = MAPI_RC_FAILURE;
                        break;
                    }
                    else if (String.Compare(msgBuf, 0, STATUS_MARKER, 0, STATUS_MARKER.Length) == 0)
                    {
                        // The STATUS check compares the first 6 characters with a
                        // culture-sensitive comparison; any other reply is parsed as the return
                        // code.
                        string folder;
                        int numberMessagesRestored;
                        MessageParser.MessageStatusType messagesRestoredStatus;

                        MessageParser.ParseStatus(rxBuf, 
                            out folder, 
                            out numberMessagesRestored, 
                            out done, 
                            out messagesRestoredStatus);

                        // Every successful status is reported, with no suppression of repeats, and
                        // failed statuses are neither reported nor counted.
                        if (messagesRestoredStatus == MessageParser.MessageStatusType.SUCCESS)
                        {
                            string tempFolder = folder;
                            if (folder.StartsWith(NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX))
                            {
                                tempFolder = tempFolder.Replace(NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX, RECOVERABLE_ITEMS_FOLDER_NAME);
                            }
                            string tempBuf = String.Format("Restore folder {0} : number messages restored: {1}. {2}",
                                tempFolder, numberMessagesRestored, done ? "Done" : "...");
                            msgProgress.Report(new MessageCopyStatus(tempFolder, numberMessagesRestored, tempBuf));

                            // Only the count from the status marked as last is added, so
                            // intermediate progress counts are not summed; e.g. statuses 50, 120
                            // and a last one of 200 give totalRestored 200.
                            if (done)
                            {
                                totalRestored += numberMessagesRestored;
                            }
                        }
                    }
                    else
                    {
                        // A reply that is not a number throws here, and the catch returns failure
                        // with totalRestored 0.
                        rc = Int32.Parse(msgBuf);
                        break;
                    }
                }
                Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                rc = MAPI_RC_FAILURE;
                totalRestored = 0;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

		/// <summary>
		/// Creates a folder in a PST file or a server mailbox; the folder's type, sent as its
		/// integer value, and its path follow the location fields, and one reply gives the return
		/// code.
		/// </summary>
		public int CreateNewFolder(Mailbox mailbox,
			MailboxFolder folder)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = MAPI_RC_FAILURE;

            try
            {
                StringBuilder msg = new StringBuilder();
                msg.Append(VRML_STRING);
                msg.Append(FIELD_SEPARATOR);

				// The PST form sends only the path; the mailbox form sends DNs, alias and RDB
				// flag. Both then share the separator that follows.
				if (mailbox.PstPath != null)
				{
					msg.Append(((int)Command.CREATE_NEW_PST_FOLDER_COMMAND));
					msg.Append(FIELD_SEPARATOR);
                	msg.Append(mailbox.PstPath);
				}
				else
				{
					msg.Append(((int)Command.CREATE_NEW_MBX_FOLDER_COMMAND));
                	msg.Append(FIELD_SEPARATOR);
                	msg.Append(mailbox.ServerDN);
                	msg.Append(FIELD_SEPARATOR);
                	msg.Append(mailbox.MailboxDN);
                	msg.Append(FIELD_SEPARATOR);
                	msg.Append(mailbox.Alias);
                	msg.Append(FIELD_SEPARATOR);
                	msg.Append(mailbox.InRDB ? "1" : "0");
				}
                msg.Append(FIELD_SEPARATOR);
                msg.Append((int)folder.Type);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(folder.Path);
                msg.Append(FIELD_SEPARATOR);
				
                Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");
                pipeClient.Send(msg.ToString().ToCharArray());

                Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");
                char[] rxBuffer = null;
                int mapirc = -1;
                int bytesRead = pipeClient.Receive(out rxBuffer, out mapirc);
                // An empty or null reply leaves rc at MAPI_RC_FAILURE.
                if (bytesRead > 0 && rxBuffer != null)
                {
                    rc = Int32.Parse(new string(rxBuffer));
                }

                Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                rc = MAPI_RC_FAILURE;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

		/// <summary>
		/// Loads the body of one message into message.RawContent and message.Content; the body
		/// arrives as a BODY_CONTENT packet that may continue over further packets, followed by a
		/// separate return-code reply.
		/// </summary>
		public int GetMessageContent(Mailbox mailbox,
			MailboxFolder folder,
			Message message)
		{
			Tm.TraceEnter(Tm.TraceFm);
			int rc = MAPI_RC_FAILURE;

			// Cleared first so a failed call leaves no content and a TEXT type rather than the
			// result of an earlier call.
			message.RawContent = null;
			message.Content = null;
			message.ContentType = Message.BodyType.TEXT;
			Message.BodyType bodyType = Message.BodyType.TEXT;
			
			try
			{
				StringBuilder msg = new StringBuilder();
				msg.Append(VRML_STRING);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(((int)Command.GET_MESSAGE_CONTENT_COMMAND));
				msg.Append(FIELD_SEPARATOR);
				msg.Append(mailbox.ServerDN);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(mailbox.MailboxDN);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(mailbox.Alias);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(mailbox.InRDB ? "1" : "0");
				msg.Append(FIELD_SEPARATOR);
				msg.Append(folder.Path);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(message.EntryID);
				msg.Append(FIELD_SEPARATOR);
				msg.Append("0");
				msg.Append(FIELD_SEPARATOR);
				msg.Append("0");
				msg.Append(FIELD_SEPARATOR);

				Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");
				pipeClient.Send(msg.ToString().ToCharArray());

				Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");
				UnicodeEncoding encoding = new UnicodeEncoding();
				byte[] rxBuf = null;
				char[] chArray = null;

				int mapiRc = -1;
				// The byte overload of Receive is used so the body bytes can be copied and decoded
				// with the character set named in the header.
				int bytesRead = pipeClient.Receive(out rxBuf, out mapiRc);
				Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);
				// The packet is converted as ASCII only for reading the marker and header fields;
				// the body itself is decoded later with its own character set.
				byte[] tempArray = Encoding.Convert(
					Encoding.ASCII,
					Encoding.Unicode, rxBuf, 0, bytesRead);

				chArray = encoding.GetChars(tempArray, 0, tempArray.Length);

				// BODY_CONTENT is 12 characters; a reply of 12 characters or fewer is parsed as
				// the return code, and a longer reply without the marker still goes on to read a
				// return-code reply.
				if (rxBuf != null && rxBuf.Length > BODY_CONTENT_MARKER.Length)
				{
					String prefix = new String(chArray, 0, BODY_CONTENT_MARKER.Length);
					if (String.Compare(BODY_CONTENT_MARKER, prefix) == 0)
					{
						bool lastPacket = false;
						int charSet = 0;
						int contentLength = 0;
						int bodyLength = 0;
						int index = 0;
						int headerLength = 0;
						String strMsg = new String(chArray);

						// Ignore metadata in packet stream
						for (int i = 0; i < 5; i++)
						{
							// Skips the five header separators; the body starts at the character
							// after the fifth one.
							index = strMsg.IndexOf(FIELD_SEPARATOR, index + 1);
						}
						index++;

						// Body bytes in this first packet, leaving out the packet's last byte;
						// e.g. bytesRead 200 with the body starting at 30 gives 169.
						headerLength = bytesRead - index - 1;
						// The header supplies the body type, the character set as a code page
						// number and the total body length in bytes.
						MessageParser.ParseContent(strMsg, out bodyType, out lastPacket, out charSet, out contentLength);
						message.ContentType = bodyType;
						// One byte larger than the body so a zero byte can follow it.
						message.RawContent  = new Byte[contentLength + 1];

						// Content may not fit in the packet stream, read more packets if necessary
						Array.Copy(rxBuf, index, message.RawContent, 0, headerLength);
						message.RawContent[contentLength] = 0;

						// Decodes with the code page from the header and includes the trailing
						// zero byte, so Content ends with the decoded terminator.
						tempArray = Encoding.Convert(Encoding.GetEncoding(charSet),
													 Encoding.Unicode, message.RawContent, 0, contentLength + 1);

						message.Content = encoding.GetChars(tempArray, 0, tempArray.Length);
						// When the body is longer than the first packet, the remaining packets are
						// appended, each minus its last byte, and the whole buffer is decoded
						// again, replacing the partial Content.
						if (headerLength < contentLength)
						{
							// Message contents greater then rxBuf in packet stream
							int remaining = contentLength - headerLength;
							int start = headerLength;
							while (remaining > 0)
							{
								bytesRead = pipeClient.Receive(out rxBuf, out mapiRc);
								Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);

								// Each continuation packet contributes all but its last byte; e.g.
								// 500 bytes still needed and a 300-byte packet copies 299, leaving
								// 201.
								headerLength = bytesRead - 1;
								Array.Copy(rxBuf, 0, message.RawContent, start, headerLength);

								start = start + headerLength;
								remaining = remaining - headerLength;
							}
							message.RawContent[contentLength] = 0;
							tempArray = Encoding.Convert(Encoding.GetEncoding(charSet), 
														 Encoding.Unicode, message.RawContent, 
														 0, contentLength + 1);

							message.Content = encoding.GetChars(tempArray, 0, tempArray.Length);
						}
					}

					Tm.TraceInformation(Tm.TraceFm, "Receiving command rc...");
					// The return code comes as a separate reply after the body, read with the char
					// overload.
					bytesRead = pipeClient.Receive(out chArray, out mapiRc);
					Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);

					if (bytesRead > 0 && rxBuf != null)
					{
						rc = Int32.Parse(new string(chArray));
					}
				}
				else if (rxBuf == null)
				{
					rc = MAPI_RC_FAILURE;
				}
				else
				{
					// Short reply is the return code, e.g. "0"; non-numeric text throws and the
					// catch clears the content.
					rc = Int32.Parse(new string(chArray));
				}

				Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
			}
			catch (Exception e)
			{
				Tm.TraceException(Tm.TraceFm, e);
				message.Content = null;
				message.RawContent = null;
				rc = MAPI_RC_FAILURE;
			}

			Tm.TraceReturn(Tm.TraceFm);

			return rc;
		}

		/// <summary>
		/// Asks the back end to save the attachments of one message under path; a null attachment
		/// name is sent as an empty field so the following fields keep their positions, and one
		/// reply gives the return code.
		/// </summary>
		public int SaveMessageAttachments(Mailbox mailbox,
			MailboxFolder folder,
			Message message,
			String path,
			String attachment)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = MAPI_RC_FAILURE;

            try
            {
                StringBuilder msg = new StringBuilder();
                msg.Append(VRML_STRING);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(((int)Command.SAVE_MESSAGE_ATTACHMENTS_COMMAND));
                msg.Append(FIELD_SEPARATOR);
                msg.Append(mailbox.ServerDN);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(mailbox.MailboxDN);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(mailbox.Alias);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(mailbox.InRDB ? "1" : "0");
                msg.Append(FIELD_SEPARATOR);
                msg.Append(folder.Path);
                msg.Append(FIELD_SEPARATOR);
                msg.Append(message.EntryID);
                msg.Append(FIELD_SEPARATOR);
                msg.Append("0");
                msg.Append(FIELD_SEPARATOR);
                msg.Append(path);
                msg.Append(FIELD_SEPARATOR);
                if (attachment != null)
                {
                    msg.Append(attachment);
                }
                msg.Append(FIELD_SEPARATOR);
                msg.Append("0");
                msg.Append(FIELD_SEPARATOR);

                Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");
                pipeClient.Send(msg.ToString().ToCharArray());

                Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");
                char[] rxBuffer = null;
                int mapirc = -1;
                int bytesRead = pipeClient.Receive(out rxBuffer, out mapirc);
                Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);
                if (bytesRead > 0 && rxBuffer != null)
                {
                    rc = Int32.Parse(new string(rxBuffer));
                }

                Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                rc = MAPI_RC_FAILURE;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

		/// <summary>
		/// Deletes a folder from a server mailbox; the request has no RDB flag field, and STATUS
		/// replies are skipped until the return-code reply arrives.
		/// </summary>
		public int DeleteFolder(Mailbox srcMailbox,
			MailboxFolder srcFolder)
		{
			Tm.TraceEnter(Tm.TraceFm);

			int rc = MAPI_RC_FAILURE;

			try
			{
				StringBuilder msg = new StringBuilder();
				msg.Append(VRML_STRING);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(((int)Command.DELETE_FOLDER_COMMAND));
				msg.Append(FIELD_SEPARATOR);
				msg.Append(srcMailbox.ServerDN);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(srcMailbox.MailboxDN);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(srcMailbox.Alias);
				msg.Append(FIELD_SEPARATOR);
				msg.Append(srcFolder.Path);
				msg.Append(FIELD_SEPARATOR);

				Tm.TraceInformation(Tm.TraceFm, "Sending MAPI command");
				pipeClient.Send(msg.ToString().ToCharArray());

				Tm.TraceInformation(Tm.TraceFm, "Receiving MAPI response...");
				char[] rxBuf = null;
				int mapiRc = -1;
				int bytesRead = 0;
				string msgBuf;
                // Reads until the first reply that is not a STATUS packet; a null reply ends the
                // loop as failure.
                while (true)
                {
                    bytesRead = pipeClient.Receive(out rxBuf, out mapiRc);
                    msgBuf = new string(rxBuf);

                    Tm.TraceInformation(Tm.TraceFm, "bytes read: {0} {1}", bytesRead, msgBuf);
                    if (rxBuf == null)
                    {
                        rc = MAPI_RC_FAILURE;
                        break;
                    }
                    else if (String.Compare(msgBuf, 0, STATUS_MARKER, 0, STATUS_MARKER.Length) == 0)
                    {
                        // Skipping status messages because Delete does not have any
                        Tm.TraceInformation(Tm.TraceFm, "Message received: status message, skip");
                    }
                    else
                    {
                        break;
                    }
                }

                // A non-empty final reply is parsed as the return code, an empty one gives
                // MAPI_RC_FAILURE.
                if (rxBuf == null)
                {
                    rc = MAPI_RC_FAILURE;
                }
                else if (bytesRead > 0)
				{
					rc = Int32.Parse(msgBuf);
				}
				else
				{
					rc = MAPI_RC_FAILURE;
				}

				Tm.TraceInformation(Tm.TraceFm, "rc = {0}", rc);
			}
			catch (Exception e)
			{
				Tm.TraceException(Tm.TraceFm, e);
				rc = MAPI_RC_FAILURE;
			}

			Tm.TraceReturn(Tm.TraceFm);

			return rc;
		}
	}
}
