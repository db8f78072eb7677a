/*
 * Exchanges messages with a separately started helper process over the local named pipe "C2SNP" in
 * message mode, coordinated by a named mutex and two named manual-reset events. The expected order
 * is StartBackEnd to launch the helper and wait for its ready signal, then Connect, then
 * alternating Send and Receive calls, and finally StopBackEnd or CloseBackEnd. Send waits for
 * C2SReadEvent to be clear, writes UTF-8 under the mutex and then sets C2SReadEvent. Receive waits
 * for S2CReadEvent, reads under the mutex into one shared buffer, and then resets S2CReadEvent.
 * StartBackEnd throws on failure; the other methods trace the error and report it through return
 * values.
 */
using System;
using System.Text;
using System.IO.Pipes;
using System.Threading;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Common;

namespace Valmebex.Mapi
{
    internal class IPCPipeClient
    {
        /// <summary>
        /// Win32 error codes, compared with Win32Exception.NativeErrorCode in StartBackEnd to add a
        /// hint to the trace.
        /// </summary>
        const int ERROR_FILE_NOT_FOUND = 2;
        const int ERROR_ACCESS_DENIED = 5;

        /// <summary>
        /// Values returned by Send and through the rc of Receive. -1 is also the result when no
        /// stream is open or an exception was caught; -2 means a wait ran out.
        /// </summary>
        const int ERROR_RC_SUCCESS = 0;
        const int ERROR_RC_FAILURE = -1;
        const int ERROR_TIMEOUT    = -2;

        /// <summary>
        /// 5242880 is 5 × 1024 × 1024. The receive buffer holds one byte more, so a terminating
        /// zero still fits after a full-size read.
        /// </summary>
        public const int IPC_BUFFER_SIZE = 5242880;

        /// <summary>
        /// Name without extension; StartBackEnd combines it with the install folder and then
        /// appends .exe.
        /// </summary>
        public const string MAPI_BACKEND_EXE = "tdpmapi";

        private const int S2CReadEvent_TIMEOUT = 1200000; // wait for 20 mins for connecting to databse, get folder... 
        private const int C2SMutex_TIMEOUT = 300000;      //wait for 5 mins, this should alway be available, there is no conflict in xmlrpc
        /// <summary>
        /// All three timeouts are in milliseconds. Send does not wait on C2SReadEvent with this
        /// value directly: it sleeps in 100 ms steps and gives up once the total passes it, after
        /// about 3000 steps.
        /// </summary>
        private const int C2SReadEvent_TIMEOUT = 300000;  //wait for 5 mins, this should all be set. If not, just return failure to gui

        private NamedPipeClientStream pipeClient;
        /// <summary>
        /// Both Receive overloads share this buffer and reuse it for every message, so its bytes
        /// are only meaningful until the next Receive.
        /// </summary>
        private byte[] buffer;
      
        /// <summary>
        /// Held around every pipe read and write. It is opened in Connect, so Send and Receive rely
        /// on Connect having run.
        /// </summary>
        private Mutex C2SMutex;
        /// <summary>
        /// Send sets this event after each write and waits while it is still set. No code in this
        /// class resets it, so Send times out unless the other process clears it.
        /// </summary>
        private EventWaitHandle C2SReadEvent;
        /// <summary>
        /// Receive waits for this event and resets it after reading; no code in this class ever
        /// sets it.
        /// </summary>
        private EventWaitHandle S2CReadEvent;

        /// <summary>
        /// Decodes the UTF-16 bytes that the char overload of Receive produces from the UTF-8 pipe
        /// data.
        /// </summary>
        private System.Text.UnicodeEncoding unicodeEncoder;


        //ctor/dtor
        public IPCPipeClient()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // A failed allocation is only traced, and the buffer field then stays null.
            try
            {
                this.unicodeEncoder = new System.Text.UnicodeEncoding();
                this.buffer = new byte[IPC_BUFFER_SIZE + 1];
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Only the pipe stream is closed here. Because Close nulls the field, this is a no-op
        /// after an explicit Close.
        /// </summary>
        ~IPCPipeClient()
        {
            Tm.TraceEnter(Tm.TraceFm);

            Close();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Launches the helper executable, with optional tracing arguments, and blocks until the
        /// helper reports readiness; Connect comes next in the call order.
        /// </summary>
        public void StartBackEnd(string traceFile, string traceFlags)
        {
            Tm.TraceEnter(Tm.TraceFm);

            //get the event
            Tm.TraceInformation(Tm.TraceFm, "open tdpmapi initialized event...");
            // The event is opened before the process starts, so it already exists when the helper
            // signals it. An auto-reset event stays signalled until a single wait consumes it, so
            // the signal is not lost if it arrives before WaitOne.
            EventWaitHandle initializationEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "Global\\TDPMAPIInitComplete");

            //start the back end
            Tm.TraceInformation(Tm.TraceFm, "starting tdpmapi process...");
            System.Diagnostics.Process tdpmapiProcess = new System.Diagnostics.Process();
            try
            {
                //get the install directory
                string bufString = Valmebex.Common.Folders.DpExchangeFolder;
                // A null folder setting falls back to a fixed default install path; an empty
                // string is not replaced.
                if (bufString == null)
                {
                    bufString = "c:\\program files\\taltavel\\tsm\\tdpexchange";
                }
                bufString = Valmebex.Common.Files.PathCombine(bufString, MAPI_BACKEND_EXE);
                bufString += ".exe";
                tdpmapiProcess.StartInfo.FileName = bufString;

                //tracing
                if (!string.IsNullOrEmpty(traceFile) && !string.IsNullOrWhiteSpace(traceFile))
                {
                    if (string.IsNullOrEmpty(traceFlags))
                    {
                        // Quotes are stripped so the value cannot end the quoted argument early;
                        // for example, a trace file of a"b.log becomes /tracefile="ab.log".
                        tdpmapiProcess.StartInfo.Arguments = string.Format("/tracefile=\"{0}\"", traceFile.Replace("\"", ""));
                    }
                    else
                    {
                        tdpmapiProcess.StartInfo.Arguments = string.Format("/tracefile=\"{0}\" /traceflags=\"{1}\"", traceFile.Replace("\"", ""), traceFlags.Replace("\"", ""));
                    }

                }
                // With UseShellExecute false the executable is started directly, and
                // CreateNoWindow keeps a console window from appearing.
                tdpmapiProcess.StartInfo.CreateNoWindow = true;
                tdpmapiProcess.StartInfo.UseShellExecute = false;

                Tm.TraceInformation(Tm.TraceFm, "StartBackEnd(): Command is {0} {1}", tdpmapiProcess.StartInfo.FileName, tdpmapiProcess.StartInfo.Arguments);

                // A Win32Exception from starting the process is traced and passed on to the
                // caller, which then does not try to connect.
                tdpmapiProcess.Start();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                if (ex.NativeErrorCode == ERROR_FILE_NOT_FOUND)
                {
                    Tm.TraceInformation(Tm.TraceFm, ex.Message + " Check file.");
                }
                else if (ex.NativeErrorCode == ERROR_ACCESS_DENIED)
                {
                    Tm.TraceInformation(Tm.TraceFm, ex.Message + " You do not have permission to access this file.");
                }
                throw;
            }

            //wait for initialization
            Tm.TraceInformation(Tm.TraceFm, "waiting for tdpmapi to signal initialization done");
            // Waits at most 10 seconds; a helper that has not signalled by then is a failure, as
            // Connect would wait for its pipe for ever.
            if (!initializationEvent.WaitOne(10000))
            {
                throw new TimeoutException("tdpmapi did not signal initialization done");
            }


            Tm.TraceReturn(Tm.TraceFm);
        }

        public void Connect()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                Tm.TraceInformation(Tm.TraceFm, "creating pipe client stream...");
                // "." is the local machine. Connect() with no argument blocks until the helper's
                // pipe server accepts the connection.
                this.pipeClient = new NamedPipeClientStream(".", "C2SNP", PipeDirection.InOut);
                Tm.TraceInformation(Tm.TraceFm, "attempting to connect to pipe...");
                this.pipeClient.Connect();
                Tm.TraceInformation(Tm.TraceFm, "Connected to pipe.");

                Tm.TraceInformation(Tm.TraceFm, "There are currently {0} pipe server instances open.", this.pipeClient.NumberOfServerInstances);
                // In message mode, each Read returns at most one message from the other side, or
                // its first part if the message is larger than the buffer.
                this.pipeClient.ReadMode = PipeTransmissionMode.Message;

                Tm.TraceInformation(Tm.TraceFm, "open client to server mutex...");
                bool mutexCreated = false;
                // Opens the mutex if it exists, or creates it unowned; mutexCreated is not used
                // afterwards.
                this.C2SMutex = new Mutex(false, "Global\\C2SMUTEX", out mutexCreated);
                Tm.TraceInformation(Tm.TraceFm, "open client to server read event...");
                // If the helper already created these events, the initial state given here is
                // ignored and their current state is kept.
                this.C2SReadEvent = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\C2SReadEvent");

                Tm.TraceInformation(Tm.TraceFm, "open server to client read event...");
                this.S2CReadEvent = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\S2CReadEvent");
            }
            catch (Exception e)
            {
                // Failures in Connect are traced and not thrown, so callers see them only through
                // later Send or Receive results.
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        public void Close()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Setting the field to null makes Close repeatable, and later Send and Receive calls
            // take their "stream is null" branch.
            if (this.pipeClient != null)
            {
                this.pipeClient.Close();
                this.pipeClient.Dispose();
                this.pipeClient = null;
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Receives a message into a char buffer allocated by this function.
        /// </summary>
        /// <param name="message">Char buffer allocated by this function.</param>
        /// <param name="rc">Return code. Negative if failure (e.g. timeout).</param>
        /// <returns>Number of bytes read.</returns>
        public int Receive(out char[] message, out int rc)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int bytesRead = 0;
            bool mutexHeld = false;
            message = null;
            rc = ERROR_RC_FAILURE;

            try
            {
                if (this.pipeClient != null)
                {
                    Tm.TraceInformation(Tm.TraceFm, "waiting on S2CReadEvent...");
                    // First wait: up to 20 minutes for the other side to signal a reply. On
                    // timeout rc becomes -2 and the method returns 0.
                    if( S2CReadEvent.WaitOne(S2CReadEvent_TIMEOUT))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "waiting on C2SMutex...");
                        // Second wait: the mutex, so this read does not overlap a write to the
                        // pipe.
                        if (C2SMutex.WaitOne(C2SMutex_TIMEOUT))
                        {
                            mutexHeld = true;
                            // At most Length-1 bytes are read, so index bytesRead always lies
                            // inside the buffer for the zero byte.
                            bytesRead = this.pipeClient.Read(this.buffer, 0, this.buffer.Length - 1);

                            Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);
                            this.buffer[bytesRead] = 0;

                            // The pipe carries UTF-8, which is converted to UTF-16 bytes and then
                            // decoded, so the char count can be lower than bytesRead; for example,
                            // the two UTF-8 bytes of 'é' give one char. The zero byte at index
                            // bytesRead is not part of the converted range.
                            byte[] convertedBuffer = System.Text.Encoding.Convert(System.Text.UTF8Encoding.UTF8, System.Text.UnicodeEncoding.Unicode, this.buffer, 0, bytesRead);
                            message = this.unicodeEncoder.GetChars(convertedBuffer, 0, convertedBuffer.Length);

                            Tm.TraceInformation(Tm.TraceFm, "resetting S2CReadEvent");
                            // Resetting before releasing the mutex makes the next Receive wait for
                            // a fresh signal instead of reading again at once.
                            S2CReadEvent.Reset();

                            Tm.TraceInformation(Tm.TraceFm, "releasing C2SMutex...");
                            // The flag is cleared before release so the catch block does not
                            // release the mutex a second time.
                            mutexHeld = false;
                            C2SMutex.ReleaseMutex();

                            rc = ERROR_RC_SUCCESS;
                        }
                        else
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Exceeded timeout of getting pipe mutex");
                            rc = ERROR_TIMEOUT;

                        }
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Exceeded timeout of S2CReadEvent");
                        rc = ERROR_TIMEOUT;
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "pipeClient stream is null");
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                if (mutexHeld)
                {
                    C2SMutex.ReleaseMutex();
                }
                // After an exception the method returns 0 with a null message, and rc keeps its
                // initial -1.
                bytesRead = 0;
                message = null;
            }
            Tm.TraceReturn(Tm.TraceFm);

            return bytesRead;
        }

        /// <summary>
        /// Receives a message into a byte buffer allocated by this function.
        /// </summary>
        /// <param name="message">Buffer allocated by this function.</param>
        /// <param name="rc">Return code. Negative if failure (e.g. timeout).</param>
        /// <returns>Number of bytes read.</returns>
        public int Receive(out byte[] message, out int rc)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Uses the same handshake as the char overload, but returns the raw bytes without
            // decoding.
            int bytesRead = 0;
            bool mutexHeld = false;
            message = null;
            rc = ERROR_RC_FAILURE;

            try
            {
                if (this.pipeClient != null)
                {
                    Tm.TraceInformation(Tm.TraceFm, "waiting on S2CReadEvent...");
                    if (S2CReadEvent.WaitOne(S2CReadEvent_TIMEOUT))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "waiting on C2SMutex...");
                        if (C2SMutex.WaitOne(C2SMutex_TIMEOUT))
                        {
                            mutexHeld = true;
                            bytesRead = this.pipeClient.Read(this.buffer, 0, this.buffer.Length - 1);

                            Tm.TraceInformation(Tm.TraceFm, "bytes read: {0}", bytesRead);

                            this.buffer[bytesRead] = 0;

                            // The copy includes the zero byte, so message.Length is bytesRead + 1;
                            // a 10-byte read gives an 11-byte array whose last element is 0.
                            message = new byte[bytesRead + 1];

                            Array.Copy(this.buffer, message, message.Length);

                            Tm.TraceInformation(Tm.TraceFm, "resetting S2CReadEvent");
                            S2CReadEvent.Reset();

                            Tm.TraceInformation(Tm.TraceFm, "releasing C2SMutex...");
                            mutexHeld = false;
                            C2SMutex.ReleaseMutex();

                            rc = ERROR_RC_SUCCESS;
                        }
                        else
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Exceeded timeout of getting pipe mutex");
                            rc = ERROR_TIMEOUT;

                        }
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Exceeded timeout of S2CReadEvent");
                        rc = ERROR_TIMEOUT;
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "pipeClient stream is null");
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                if (mutexHeld)
                {
                    C2SMutex.ReleaseMutex();
                }
                bytesRead = 0;
                message = null;
            }
            Tm.TraceReturn(Tm.TraceFm);

            return bytesRead;
        }

        public int Send(char[] message)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = ERROR_RC_FAILURE;
            bool mutexHeld = false;

            try
            {
                if (this.pipeClient != null)
                {
                    // Chars are encoded as UTF-16 and then converted to UTF-8, the same encoding
                    // Receive decodes.
                    byte[] relativeBuffer = System.Text.Encoding.Unicode.GetBytes(message);
                    byte[] utf8Buffer = System.Text.Encoding.Convert(System.Text.UnicodeEncoding.Unicode, System.Text.UTF8Encoding.UTF8, relativeBuffer);


                    int timeoutTime = 0;
                    // WaitOne(0) only tests the event. While C2SReadEvent is still set, the
                    // previous message has not been taken, so Send waits in 100 ms steps.
                    while (C2SReadEvent.WaitOne(0))
                    {
                        Thread.Sleep(100);
                        timeoutTime += 100;
                        if (timeoutTime > C2SReadEvent_TIMEOUT)
                        {
                            rc = ERROR_TIMEOUT;
                            Tm.TraceInformation(Tm.TraceFm, "Exceeded timeout in Send() function");
                            // This return happens before the mutex is taken, so there is nothing
                            // to release.
                            return rc;
                        }
                    }

                    Tm.TraceInformation(Tm.TraceFm, "waiting on C2SMutex...");
                    if( C2SMutex.WaitOne( C2SMutex_TIMEOUT))
                    {
                        mutexHeld = true;
                        Tm.TraceInformation(Tm.TraceFm, "writing message...");
                        this.pipeClient.Write(utf8Buffer, 0, utf8Buffer.Length);
                        // The flush comes before the signal, so the data is already in the pipe
                        // when C2SReadEvent wakes the reader.
                        this.pipeClient.Flush();

                        Tm.TraceInformation(Tm.TraceFm, "setting C2SReadEvent...");
                        C2SReadEvent.Set();

                        Tm.TraceInformation(Tm.TraceFm, "releasing C2SMutex...");
                        mutexHeld = false;
                        C2SMutex.ReleaseMutex();

                        rc = ERROR_RC_SUCCESS;
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Exceeded timeout of C2SReadEvent");
                        rc = ERROR_TIMEOUT;
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "pipeClient stream is null");
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                if (mutexHeld)
                {
                    C2SMutex.ReleaseMutex();
                }
            }
            Tm.TraceReturn(Tm.TraceFm);

            return rc;
        }

        public void StopBackEnd()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Send done message to server
            // Tell the backend to stop connecting to the exchange server
            // and release the connection
            Tm.TraceInformation(Tm.TraceFm, "sending DONE message...");
            // DONE goes through Send, so it waits for C2SReadEvent and the mutex like any other
            // message; the pipe is closed whatever Send returns.
            Send("DONE".ToCharArray());

            // Now close named pipe connection
            Tm.TraceInformation(Tm.TraceFm, "Close named pipe stream...");
            Close();
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Unlike StopBackEnd, no DONE message is sent; only the local pipe stream is closed.
        /// </summary>
        public void CloseBackEnd()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // close named pipe connection
            Tm.TraceInformation(Tm.TraceFm, "Close named pipe stream...");
            Close();

            Tm.TraceReturn(Tm.TraceFm);
        }

    }
}
