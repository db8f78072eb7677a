//-----------------------------------------------------------------------
// ServiceManagerBase.cs
// 
// This contains the ServiceManagerBase class used to manage services.
//-----------------------------------------------------------------------
using Valmebex.Diagnostics.Tracing;
using System;
using System.ServiceProcess;
using System.Threading;

namespace Dp.Client
{
	/// <summary>
	/// Implements ServiceManagerBase.
	/// </summary>
	public class ServiceManagerBase
	{
        #region Fields

        /// <summary>
        /// Together these bound Start and Stop to ten polls two seconds apart, so either call can
        /// block the calling thread for about twenty seconds.
        /// </summary>
        private const int maxRetries = 10;
		private const int sleepMs = 2000;

        /// <summary>
        /// Null until Initialize succeeds; while it is null, Refresh reports not installed and
        /// Start and Stop return false.
        /// </summary>
        private ServiceController _serviceController;

        #endregion Fields

        #region Constructors

        /// <summary>
		/// ServiceManagerBase Default Constructor. 
		/// </summary>
		public ServiceManagerBase()
		{			
		}

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether is installed.
        /// </summary>
        public bool IsInstalled { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether is running.
        /// </summary>
        public bool IsRunning { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether is stopped.
        /// </summary>
        public bool IsStopped { get; protected set; }

        #endregion Properties

        #region Methods

        #region Initialize

        /// <summary>
        /// Must be called before Refresh. A failure such as an invalid name is traced and leaves
        /// any previous controller in place, because the assignment never happens.
        /// </summary>
        public void Initialize(string serviceName)
        {
            try
            {
                _serviceController = new ServiceController(serviceName);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        #endregion Initialize

        #region Refresh

        /// <summary>
        /// IsInstalled must be set before the other two flags, because IsRunningHelper and
        /// IsStoppedHelper return false unless it is already true.
        /// </summary>
        public void Refresh()
		{
			if (_serviceController != null)
			{
				// Discards the cached status so the helpers below read the current state.
				_serviceController.Refresh();
			}

			IsInstalled = IsInstalledHelper();
			IsRunning = IsRunningHelper();
			IsStopped = IsStoppedHelper();
		}

        #endregion Refresh

        #region IsInstalledHelper

        /// <summary>
        /// Existence is probed by reading Status, which throws InvalidOperationException when the
        /// service cannot be reached, for example when it does not exist. That case is logged only
        /// as information and yields false.
        /// </summary>
        public bool IsInstalledHelper()
		{
			bool installed = false;

			try
			{
				if (_serviceController != null)
				{
					ServiceControllerStatus status = _serviceController.Status;
					installed = true;
				}
			}
			catch (System.InvalidOperationException noAccess)
			{
				Tm.TraceInformation(Tm.TraceFm, string.Format("Service issue: {0}", noAccess.Message));
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);				
			}

			return installed;
		}

        #endregion IsInstalledHelper

        #region IsRunningHelper
		
		public bool IsRunningHelper()
		{
			bool running = false;

			// Uses IsInstalled from an earlier Refresh rather than probing again.
			if (IsInstalled && _serviceController != null)
			{
				ServiceControllerStatus status = _serviceController.Status;
				running = (status == ServiceControllerStatus.Running);
			}

			return running;
		}

        #endregion IsRunningHelper

        #region IsStoppedHelper
		
		public bool IsStoppedHelper()
		{
			bool stopped = false;

			if (IsInstalled && _serviceController != null)
			{
				ServiceControllerStatus status = _serviceController.Status;
				stopped = (status == ServiceControllerStatus.Stopped);
			}

			return stopped;
		}

        #endregion IsStoppedHelper

        #region Start

        /// <summary>
        /// Works only after Refresh has set IsInstalled. It does not update IsRunning or IsStopped,
        /// so callers need another Refresh to see the new state.
        /// </summary>
        public bool Start()
		{
			bool success = false;
			
			if (IsInstalled)
			{
				try
				{
					if (_serviceController != null)
					{
						_serviceController.Refresh();

						// For example, a service that moves from Stopped to StartPending to
						// Running uses three passes. Start is sent on the first pass, the second
						// pass only waits, and the third pass breaks out.
						for (int cnt = 0; cnt < maxRetries; ++cnt)
						{
							if (ServiceControllerStatus.Running == _serviceController.Status)
							{
								break;
							}

							// The start request is reissued on each pass, unless a start is already
							// pending, until Running is observed or the retries run out.
							if (ServiceControllerStatus.StartPending != _serviceController.Status)
							{
								_serviceController.Start();
							}
							System.Threading.Thread.Sleep(sleepMs);
							_serviceController.Refresh();
						}
					}

					// Success is judged on the final refreshed status, so reaching Running during
					// the last sleep still counts.
					if (_serviceController != null && ServiceControllerStatus.Running == _serviceController.Status)
					{
						success = true;
					}
				}
				catch (Exception ex)
				{
					 Tm.TraceException(Tm.TraceFm, ex);
				}

			}

			return success;
		}

        #endregion Start

        #region Stop

        /// <summary>
        /// Mirrors Start: the stop request is repeated, unless a stop is already pending, until
        /// Stopped is seen, for up to the retry limit.
        /// </summary>
        public bool Stop()
		{
			bool success = false;

			if (IsInstalled)
			{
				try
				{
					if (_serviceController != null)
					{
						_serviceController.Refresh();

						for (int cnt = 0; cnt < maxRetries; ++cnt)
						{
							if (ServiceControllerStatus.Stopped == _serviceController.Status)
							{
								break;
							}					
						
							if (ServiceControllerStatus.StopPending != _serviceController.Status)
							{
								_serviceController.Stop();
							}
							System.Threading.Thread.Sleep(sleepMs);
							_serviceController.Refresh();
						}

					}

					if (_serviceController != null && ServiceControllerStatus.Stopped == _serviceController.Status)
					{
						success = true;
					}
				}
				catch (Exception ex)
				{
					Tm.TraceException(Tm.TraceFm, ex);
				}
			}

			return success;
		}

        #endregion Stop

        #region ReStart

        /// <summary>
        /// When reRunInProgress is true, the stop is skipped and only Start runs. Otherwise a
        /// failed Stop leaves the service unstarted and the method returns false.
        /// </summary>
        public bool ReStart(bool reRunInProgress)
		{
			bool success = true;

			// Stop
			if (!reRunInProgress)
				success = Stop();

			// Start
			if (success)
				success = Start();

			return success;
		}

        #endregion ReStart

        #endregion Methods
    }
}
