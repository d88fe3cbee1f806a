/*
 * Finds a digital picture frame or memory card by looking for a Flickr2Frame.xml file on removable
 * and fixed drives, loads its settings into PublicVariables, downloads photos from the matching
 * Flickr photosets into a temporary directory and then replaces the photos on the frame with them.
 * Detection runs on a BackgroundWorker, started at form load and again whenever a WMI
 * device-change watcher fires. The update runs on its own Thread, started from the action button.
 * Both background paths reach the controls only through the Set/Update/Calibrate/Perform helpers,
 * which call Invoke to get onto the UI thread when needed. The text that SetFormState puts on the
 * action button decides what the next click does, so mode changes and click dispatch must stay in
 * step. Almost every method catches its own exceptions, shows a message box and returns a failure
 * or default value, so callers check return values rather than catching.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Management;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;

namespace Flickr2Frame
{
    public partial class Flickr2Frame : Form
    {
        #region Delegates

        /// <summary>
        /// Each delegate matches the signature of one UI helper below, so that helper can re-invoke
        /// itself on the UI thread through Control.Invoke. If a helper's parameters change, its
        /// delegate here has to change with it.
        /// </summary>
        private delegate void CalibrateProgressBarDelegate(ref ProgressBar progressBar, int step, int value, int minimum, int maximum, ProgressBarStyle style, int marqueeAnimationSpeed, RightToLeft rightToLeft);
        private delegate void PerformButtonClickDelegate(ref Button button);
        private delegate void PerformProgressBarStepDelegate(ref ProgressBar progressBar);
        private delegate void SetFormStateDelegate(FormMode mode);
        private delegate void SetLabelTextDelegate(ref Label label, string text);
        private delegate void SetPictureBoxImageDelegate(ref PictureBox pictureBox, Image image, PictureBoxSizeMode sizeMode, Size size);
        /// <summary>
        /// This is the only delegate with a return value. ShowConfirmDeleteDialog casts the object
        /// that Invoke returns back to a DialogResult.
        /// </summary>
        private delegate DialogResult ShowConfirmDeleteDialogDelegate(string deleteDirectory);
        private delegate void UpdateStatusLabelTextDelegate(string status, bool error);

        #endregion

        #region Enums

        /// <summary>
        /// SetFormState turns each mode into the action button's enabled flag and text.
        /// actionButton_Click switches on that text, so a click in Scanning mode (empty text) or
        /// Cancelling mode falls through to the default case and does nothing.
        /// </summary>
        private enum FormMode
        {
            /// <summary>
            /// No frame is known. The button offers manual selection through the drive dialog.
            /// </summary>
            Waiting,
            /// <summary>
            /// A configured frame is known and its settings are loaded. A click starts UpdateFrame.
            /// </summary>
            Ready,
            /// <summary>
            /// UpdateFrame is running. The button offers Cancel, which aborts the update thread.
            /// </summary>
            Busy,
            /// <summary>
            /// The detection worker is scanning. The button is disabled and blank.
            /// </summary>
            Scanning,
            /// <summary>
            /// The update finished successfully. The button closes the form.
            /// </summary>
            Complete,
            /// <summary>
            /// Set only while the Cancel handler waits for the update thread to stop.
            /// </summary>
            Cancelling
        }

        #endregion

        #region Fields

        /// <summary>
        /// The watcher is created anew by every StartDriveWatcher call and is stopped and disposed
        /// by StopDriveWatcher. Only the most recent instance is tracked here.
        /// </summary>
        private ManagementEventWatcher driveWatcher;
        /// <summary>
        /// Rebuilt together with the watcher on each start. The same Win32_DeviceChangeEvent query
        /// is used every time.
        /// </summary>
        private WqlEventQuery eventQuery;
        /// <summary>
        /// Time of the most recent device-change event, or of form load. frameDetection_DoWork
        /// keeps rescanning until frameDetectionTimeout milliseconds have passed since this moment,
        /// so a new event arriving during a scan stretches the scan window.
        /// </summary>
        private DateTime lastDriveWatcherEventArrived;

        /// <summary>
        /// A fresh worker is created for each scan, but only when no earlier one is still busy.
        /// FormClosing uses this field to request cancellation.
        /// </summary>
        private BackgroundWorker frameDetection;
        /// <summary>
        /// Holds the thread running UpdateFrame. It is overwritten on each Update click. Cancel and
        /// form closing abort it.
        /// </summary>
        private Thread updateFrameThread;

        #endregion

        /// <summary>
        /// The constructor builds the designer controls, sets the icon and title, and wires the
        /// handlers. Frame detection does not begin here; it starts from the Load handler.
        /// </summary>
        public Flickr2Frame()
        {
            try
            {
                InitializeComponent();

                Icon = Properties.Resources.Family;
                Text += String.Format(" ({0}.{1}.{2})",
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major,
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor,
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build);

                // Load starts the first detection scan. FormClosing stops the background work and
                // the watcher.
                Load += new EventHandler(Flickr2Frame_Load);
                FormClosing += new FormClosingEventHandler(Flickr2Frame_FormClosing);
                actionButton.Click += new EventHandler(actionButton_Click);
                homeLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(homeLinkLabel_LinkClicked);
            }
            catch (Exception exception)
            {
                // A failure during construction is shown but not rethrown, so the caller still
                // receives a form instance.
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "Flickr2Frame()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Dispatches on the button's current text rather than on a stored mode. SetFormState is
        /// therefore the only place that defines what a click means.
        /// </summary>
        private void actionButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The case labels must match, character for character, the strings that
                // SetFormState assigns.
                switch (actionButton.Text)
                {
                    #region Select Frame

                    // This is the manual path, offered in Waiting mode after automatic detection
                    // timed out or found no valid frame.
                    case "Select Frame":

                        // Stops the watcher while the dialog is open, so that a device event
                        // cannot start a scan that competes with the manual choice. Every branch
                        // below restarts it unless a frame is accepted.
                        StopDriveWatcher();

                        // select Drive with GUI
                        DriveSelector driveSelector = new DriveSelector();
                        // The dialog returns a bare drive letter with no trailing separator. A
                        // backslash is added before combining it with the file name.
                        if (driveSelector.ShowDialog() == DialogResult.OK)
                        {
                            Debug.WriteLine(driveSelector.SelectedDriveLetter);
                        
                            // verify Flickr2Frame.xml exists and it has some sort of content
                            if (File.Exists(Path.Combine(driveSelector.SelectedDriveLetter + "\\", "Flickr2Frame.xml")))
                            {
                                // Reads the frame's configuration synchronously on the UI thread.
                                // A parse error is reported inside ReadConfigXml as well as in the
                                // message box below.
                                UpdateStatusLabelText("Reading Flickr2Frame configuration...", false);
                                // read/write values to/from xml
                                if (ReadConfigXml(Path.Combine(driveSelector.SelectedDriveLetter+ "\\", "Flickr2Frame.xml")))
                                {
                                    // Stored with a trailing backslash, the same form
                                    // GetDriveLetters produces. For example "E:" becomes "E:\".
                                    // Later code both combines and directly concatenates this
                                    // value with photoDirectory.
                                    PublicVariables.frameDriveLetter = driveSelector.SelectedDriveLetter + "\\";

                                    // Switches the button to "Update Frame". The watcher stays
                                    // stopped while a frame is selected.
                                    SetFormState(FormMode.Ready);

                                    UpdateStatusLabelText("Ready to update frame.", false);
                                }
                                else
                                {
                                    // On a configuration error the frame is not accepted and
                                    // frameDriveLetter keeps its previous value.
                                    MessageBox.Show("There was an error reading the configuration file on the frame.\r\r" +
                                        "Please use the \"ConfigFrame.exe\" application to ensure all values are present and correct.",
                                        "Configuration File Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                                    // Restarting the watcher means that plugging in another device
                                    // triggers automatic detection again.
                                    StartDriveWatcher();

                                    UpdateStatusLabelText("Error reading Flickr2Frame configuration.", true);
                                }
                            }
                            else
                            {
                                MessageBox.Show("The selected drive does not contain a valid configuration file for Flickr2Frame.\r\r" +
                                    "Please create one using the \"ConfigFrame.exe\" application.",
                                    "Missing Configuration File",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                // Same recovery as for a configuration error: resume watching for
                                // devices.
                                StartDriveWatcher();

                                UpdateStatusLabelText("Selected frame is not configured.", true);

                                // Icons are scaled to the fixed 200 by 200 iconSize and centred in
                                // the picture box.
                                SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Warning,
                                    PictureBoxSizeMode.CenterImage, iconSize);
                            }
                        }
                        else
                        {
                            // The dialog was cancelled, so go back to watching for devices. The
                            // form mode is left as it was.
                            StartDriveWatcher();
                        }

                        break;

                    #endregion

                    #region Update Frame

                    // UpdateFrame runs off the UI thread so the form keeps responding. UpdateFrame
                    // itself switches the button to Cancel through SetFormState, which is what
                    // makes the Cancel case reachable.
                    case "Update Frame":
                        // A new thread is created for each update. The previous thread object is
                        // simply replaced.
                        updateFrameThread = new Thread(new ThreadStart(UpdateFrame));
                        updateFrameThread.Start();

                        break;

                    #endregion

                    #region Close

                    // Reached only in Complete mode, after a successful update.
                    case "Close":
                        Close();

                        break;

                    #endregion

                    #region Cancel

                    // Disables the button, aborts the update thread, then blocks the UI thread,
                    // polling every 100 ms until the thread reports that it has stopped.
                    case "Cancel":
                        SetFormState(FormMode.Cancelling);

                        // The abort surfaces inside UpdateFrame as a ThreadAbortException.
                        // UpdateFrame's trailing reset is not reached on that path, so the UI
                        // reset below is done here instead.
                        updateFrameThread.Abort();

                        // ThreadState is a bit set, so Stopped is tested with a mask. An equality
                        // test would miss combined states.
                        while ((updateFrameThread.ThreadState & System.Threading.ThreadState.Stopped) == 0)
                        {
                            Thread.Sleep(100);
                        }

                        // Once the thread has stopped, the form goes back to Ready with the same
                        // frame, so the user can start another update straight away.
                        SetFormState(FormMode.Ready);

                        UpdateStatusLabelText("Update cancelled.", true);

                        // Clears the "n of m" text that DownloadPhotos, CopyPhotosToFrame or
                        // DeletePhotosOnFrame may have left behind.
                        SetLabelText(ref fileStatusLabel, String.Empty);

                        // Both bars return to an empty continuous 0..1 range, the same idle state
                        // used after detection and after a failed update.
                        CalibrateProgressBar(ref taskProgressBar, 1, 0, 0, 1, ProgressBarStyle.Continuous,
                            PublicVariables.marqueeAnimationSpeed, RightToLeft.No);

                        CalibrateProgressBar(ref overallProgressBar, 1, 0, 0, 1, ProgressBarStyle.Continuous,
                            PublicVariables.marqueeAnimationSpeed, RightToLeft.No);

                        // The abort icon stays until the next action replaces it.
                        SetPictureBoxImage(ref thumbnailPictureBox,
                            Properties.Resources.Abort,
                            PictureBoxSizeMode.CenterImage, iconSize);

                        break;

                    #endregion

                    default:

                        break;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                // ThreadAbortException is caught separately and only logged, here and in every
                // method below. The runtime raises it again at the end of the catch block, so the
                // abort still ends the thread.
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "actionButton_Click()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Asks a running detection worker to stop and aborts an update thread that is still alive.
        /// The worker only notices through the CancellationPending checks in its own loop.
        /// </summary>
        private void Flickr2Frame_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // CancelAsync is valid here only because each worker is created with
                // WorkerSupportsCancellation set to true.
                if(frameDetection != null && frameDetection.IsBusy)
                {
                    // The request does not wait. The scan ends only when frameDetection_DoWork
                    // next checks CancellationPending and its timeout runs out.
                    frameDetection.CancelAsync();
                }

                // Aborts only when a thread was ever started and its state is not exactly Stopped.
                if (updateFrameThread != null && updateFrameThread.ThreadState != System.Threading.ThreadState.Stopped)
                {
                    Debug.WriteLine("Aborting thread on form close");
                    // The form does not wait for the aborted thread to finish, unlike the Cancel
                    // button.
                    updateFrameThread.Abort();
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "Flickr2Frame_FormClosing()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Placed outside the try so the watcher is stopped even when the cleanup above threw.
            StopDriveWatcher();
        }

        /// <summary>
        /// Starts the first automatic scan once the form exists, so the scan's Invoke calls have a
        /// window handle to marshal to.
        /// </summary>
        private void Flickr2Frame_Load(object sender, EventArgs e)
        {
            try
            {
                // Stamping the time here gives the first scan a full frameDetectionTimeout window.
                lastDriveWatcherEventArrived = DateTime.Now;

                // Called on the UI thread, so the helper calls inside it run directly without
                // Invoke.
                StartFrameDetectionThread();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "Flickr2Frame_Load()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Creates a new WMI query and watcher on every call, subscribes the handler and starts
        /// listening. The watcher raises EventArrived on a thread other than the UI thread, which
        /// is why everything downstream goes through the marshalling helpers.
        /// </summary>
        private void StartDriveWatcher()
        {
            try
            {
                Debug.WriteLine("StartDriveWatcher()");

                // Listens for every device-change event without filtering. Any plug or unplug
                // triggers a full drive scan.
                eventQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent");
                driveWatcher = new ManagementEventWatcher(eventQuery);
                // The handler is attached to the new watcher only. Earlier watchers are disposed
                // by StopDriveWatcher before a restart.
                driveWatcher.EventArrived += new EventArrivedEventHandler(driveWatcher_EventArrived);

                // Start begins asynchronous delivery. A start failure is reported by message box
                // and the form then no longer reacts to devices.
                driveWatcher.Start();
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "StartDriveWatcher()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Refreshes the event timestamp and asks for a scan. If a scan is already running, the
        /// newer timestamp alone keeps that scan looping longer, because StartFrameDetectionThread
        /// will not start a second worker.
        /// </summary>
        private void driveWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                Debug.WriteLine("driveWatcher_EventArrived()");

                // Must be set before StartFrameDetectionThread so that the scan's timeout is
                // measured from this event.
                lastDriveWatcherEventArrived = DateTime.Now;

                // Runs on the watcher's thread, so every UI change inside goes through Invoke.
                StartFrameDetectionThread();
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "driveWatcher_EventArrived()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Puts the UI into scanning mode on every call, then starts a new worker only if none is
        /// busy. A repeated call during a scan therefore only redraws the scanning state.
        /// </summary>
        private void StartFrameDetectionThread()
        {
            try
            {
                Debug.WriteLine("StartFrameDetectionThread()");

                // Disables the button so the user cannot select or update while drives are being
                // probed.
                SetFormState(FormMode.Scanning);

                // Marquee style ignores the value. Value 1 in a 0..2 range just keeps the later
                // switch to continuous mode in range.
                CalibrateProgressBar(ref taskProgressBar, 1, 1, 0, 2, ProgressBarStyle.Marquee,
                    PublicVariables.marqueeAnimationSpeed, RightToLeft.No);

                // The overall bar runs right to left, so the two marquees animate in opposite
                // directions.
                CalibrateProgressBar(ref overallProgressBar, 1, 1, 0, 2, ProgressBarStyle.Marquee,
                    PublicVariables.marqueeAnimationSpeed, RightToLeft.Yes);

                UpdateStatusLabelText("Scanning drives for digital frames or memory cards...",
                    false);

                SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Search,
                    PictureBoxSizeMode.CenterImage, iconSize);

                // A busy worker is left alone. Its loop already reads the refreshed
                // lastDriveWatcherEventArrived.
                if(frameDetection == null || !frameDetection.IsBusy)
                {
                    // Handlers are attached to each new instance. The previous worker has finished
                    // and is dropped.
                    frameDetection = new BackgroundWorker();
                    frameDetection.DoWork += new DoWorkEventHandler(frameDetection_DoWork);
                    frameDetection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                        frameDetection_RunWorkerCompleted);

                    // Without this flag CancelAsync in FormClosing would throw.
                    frameDetection.WorkerSupportsCancellation = true;

                    // DoWork runs on a thread-pool thread. RunWorkerCompleted runs on the context
                    // captured here, which is not the UI thread when this call came from the
                    // watcher's thread.
                    frameDetection.RunWorkerAsync();
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "StartFrameDetectionThread()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Decides the form's state from the outcome of the scan. DoWork reports its result only
        /// through PublicVariables.frameDriveLetter: it stays null when no frame was accepted.
        /// </summary>
        private void frameDetection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Debug.WriteLine("frameDetection_RunWorkerCompleted()");

                // No frame was accepted, so the form waits for another device event or a manual
                // Select Frame. The status text and icon set by DoWork stay visible.
                if (PublicVariables.frameDriveLetter == null)
                {
                    // DoWork stopped the watcher before scanning, so watching resumes only on this
                    // branch. When a frame was found, the watcher stays off.
                    StartDriveWatcher();

                    // Waiting shows "Select Frame" as the manual fallback.
                    SetFormState(FormMode.Waiting);
                }
                else
                {
                    Debug.WriteLine("Frame detected on " + PublicVariables.frameDriveLetter);

                    // Must come before the optional click below. The click dispatches on the
                    // button text, and Ready sets it to "Update Frame".
                    SetFormState(FormMode.Ready);

                    // With autoStartUpdate, detection goes straight into an update without user
                    // input.
                    if (PublicVariables.autoStartUpdate)
                    {
                        // PerformClick raises the normal Click event, which starts the update
                        // thread exactly as a user click would.
                        PerformButtonClick(ref actionButton);
                    }
                    else
                    {
                        UpdateStatusLabelText("Ready to update frame.", false);

                        SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.USB,
                            PictureBoxSizeMode.CenterImage, iconSize);
                    }
                }

                // Takes both bars out of marquee mode after either outcome.
                CalibrateProgressBar(ref taskProgressBar, 1, 0, 0, 1, ProgressBarStyle.Continuous,
                    PublicVariables.marqueeAnimationSpeed, RightToLeft.No);

                CalibrateProgressBar(ref overallProgressBar, 1, 0, 0, 1, ProgressBarStyle.Continuous,
                    PublicVariables.marqueeAnimationSpeed, RightToLeft.No);
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "frameDetection_RunWorkerCompleted()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on the worker thread. It stops the watcher so drive events during probing do not
        /// restart detection, clears the result, then repeatedly probes every removable or fixed
        /// drive for Flickr2Frame.xml until the timeout measured from the last device event
        /// expires. The first drive whose file parses is accepted; a file that fails to parse ends
        /// the scan with no frame.
        /// </summary>
        private void frameDetection_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Debug.WriteLine("frameDetection_DoWork()");

                // disable watcher before testing for valid frame
                StopDriveWatcher();

                //variable necessary to avoid erratic behaviour
                PublicVariables.frameDriveLetter = null;

                // For example, with a timeout of 5000 ms and the last event 2 s ago, passes
                // continue for about 3 s more. An event arriving meanwhile moves the start of the
                // window forward.
                while (DateTime.Now.Subtract(lastDriveWatcherEventArrived).TotalMilliseconds <
                    PublicVariables.frameDetectionTimeout)
                {
                    // Cancellation skips the drive probing but not the loop itself, so a cancelled
                    // worker still spins with sleeps until the timeout expires.
                    if (!frameDetection.CancellationPending)
                    {
                        // The drive list is queried again on every pass, so a card that mounts
                        // late is seen on a later pass.
                        foreach (string driveLetter in GetDriveLetters())
                        {
                            // Checked again for each drive, so a cancel request takes effect
                            // between drives within a pass.
                            if (!frameDetection.CancellationPending)
                            {
                                // try to open file
                                if (File.Exists(Path.Combine(driveLetter, "Flickr2Frame.xml")))
                                {
                                    // A last check just before reading the configuration, the step
                                    // that changes shared settings.
                                    if (!frameDetection.CancellationPending)
                                    {
                                        //valid config file was on frame
                                        UpdateStatusLabelText("Frame detected on " + driveLetter + ".",
                                            false);

                                        // ReadConfigXml overwrites the shared PublicVariables
                                        // settings even for a file that later fails, and it shows
                                        // its own message box from this worker thread.
                                        if (ReadConfigXml(Path.Combine(driveLetter, "Flickr2Frame.xml")))
                                        {
                                            // This assignment is the scan's only output.
                                            // RunWorkerCompleted reads it to choose between Ready
                                            // and Waiting.
                                            PublicVariables.frameDriveLetter = driveLetter;

                                            // Returning skips the "please connect" prompt at the
                                            // end of the method.
                                            return; //break out of this loop
                                        }
                                        else
                                        {
                                            // Followed by a second, more specific message.
                                            // ReadConfigXml has already shown the underlying
                                            // exception text.
                                            MessageBox.Show("There was an error reading the " +
                                                "configuration file on the frame.\r\r" +
                                                "Please use the \"ConfigFrame.exe\" application to " +
                                                "ensure all values are present and correct.",
                                                "Configuration File Error",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);

                                            UpdateStatusLabelText("Error reading Flickr2Frame " +
                                                "configuration.", true);

                                            SetPictureBoxImage(ref thumbnailPictureBox,
                                                Properties.Resources.Error,
                                                PictureBoxSizeMode.CenterImage, iconSize);

                                            // Ends the whole scan, even if other drives might hold
                                            // a valid file. frameDriveLetter stays null, so the
                                            // completion handler restarts the watcher and selects
                                            // Waiting while the error text and icon remain.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Pause between passes so the polling does not run flat out until the timeout.
                    Thread.Sleep(100);
                }

                // Reached only after the timeout with no frame found. The completion handler then
                // restarts the watcher.
                UpdateStatusLabelText("Please connect and power on your frame or memory card now.",
                    false);

                SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.USB,
                    PictureBoxSizeMode.CenterImage, iconSize);
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "frameDetection_DoWork()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Stops and disposes the current watcher. The field keeps pointing at the disposed object,
        /// so StartDriveWatcher has to create a new watcher rather than restart this one, which it
        /// does.
        /// </summary>
        private void StopDriveWatcher()
        {
            try
            {
                Debug.WriteLine("StopDriveWatcher");

                // Null before the first start, for example when Select Frame is clicked before any
                // scan has completed.
                if (driveWatcher != null)
                {
                    driveWatcher.Stop();
                    // Disposing releases the WMI subscription. Events from this watcher stop
                    // arriving.
                    driveWatcher.Dispose();
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "StopDriveWatcher()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns the root path of every logical disk of WMI DriveType 2 or 3 (removable or
        /// local). On failure it returns whatever it had collected, possibly an empty list, so the
        /// scan simply finds nothing that pass.
        /// </summary>
        private ArrayList GetDriveLetters()
        {
            ArrayList driveLetters = new ArrayList();

            try
            {
                // Queries the local machine's root\CIMV2 namespace and fetches only DeviceID, a
                // letter with a colon such as "E:".
                ManagementObjectSearcher mos = new ManagementObjectSearcher(
                    @"\\.\root\CIMV2", "SELECT DeviceID FROM Win32_LogicalDisk WHERE "+
                    "DriveType='2' OR DriveType='3'");

                // Get runs the query synchronously on the calling thread, here the detection
                // worker.
                ManagementObjectCollection moc = mos.Get();
                if(moc.Count > 0)
                {
                    foreach (ManagementObject mo in moc)
                    {
                        // The backslash matters. Path.Combine("E:", "x") gives the drive-relative
                        // "E:x", while "E:\" gives "E:\x".
                        driveLetters.Add(mo.Properties["DeviceID"].Value.ToString() + "\\");
                    }
                }

                // Released right after enumeration, so WMI resources are not held for each scan
                // pass.
                moc.Dispose();
                mos.Dispose();
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "GetDriveLetters()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The list is returned even after an exception, so callers never receive null.
            return driveLetters;
        }

        /// <summary>
        /// Loads the XML at path and copies every configuration element into PublicVariables. The
        /// four Flickr credential values are decrypted with StringEncryption first. Any missing
        /// element makes SelectSingleNode return null and InnerText throw, which is reported and
        /// gives false. Settings assigned before the failing element stay changed.
        /// </summary>
        private bool ReadConfigXml(string path)
        {
            Debug.WriteLine("Reading " + path);

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                StringEncryption encryption = new StringEncryption();

                // Load throws on malformed XML. The result is the same false return and message
                // box.
                xmlDocument.Load(path);

                // Plain text values. The set prefix later selects photosets; the photo directory
                // is relative to the frame's drive root.
                PublicVariables.flickrSetPrefix = xmlDocument.SelectSingleNode(
                    "configuration/flickr_set_prefix").InnerText;
                PublicVariables.photoDirectory = xmlDocument.SelectSingleNode(
                    "configuration/photo_directory").InnerText;

                // Text values become enums through the converters below. Unknown text falls back
                // to a default instead of failing.
                PublicVariables.frameType = StringToSupportedFrames(xmlDocument.SelectSingleNode(
                    "configuration/frame_type").InnerText);
                PublicVariables.photoOrder = StringToPhotoOrder(xmlDocument.SelectSingleNode(
                    "configuration/photo_order").InnerText);
                PublicVariables.photoDownloadSize = StringToPhotoSize(xmlDocument.SelectSingleNode(
                    "configuration/photo_download_size").InnerText);

                // Each credential is stored encrypted in the file and decrypted with the same
                // fixed passphrase. A value that fails to decrypt throws inside this try and gives
                // false.
                PublicVariables.flickrApiKey = encryption.Decrypt(xmlDocument.SelectSingleNode(
                    "configuration/flickr_api_key").InnerText, "F2Fr4me!");
                PublicVariables.flickrAuthenticationToken = encryption.Decrypt(
                    xmlDocument.SelectSingleNode("configuration/flickr_authentication_token"
                        ).InnerText, "F2Fr4me!");
                PublicVariables.flickrSharedSecret = encryption.Decrypt(xmlDocument.SelectSingleNode(
                    "configuration/flickr_shared_secret").InnerText, "F2Fr4me!");
                PublicVariables.flickrUserId = encryption.Decrypt(xmlDocument.SelectSingleNode(
                    "configuration/flickr_user_id").InnerText, "F2Fr4me!");

                // True only when every element was present and every conversion succeeded.
                return true;
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "ReadConfigXml()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached after any caught exception, so callers must treat false as "settings
            // incomplete".
            return false;
        }
        
        /// <summary>
        /// Maps frame-type text to the enum, case-insensitively through ToUpper. For example
        /// "philips02" gives Philips02. Any other text, including an empty string, gives
        /// GenericUSB01. Null input throws inside the try, shows a message and also gives
        /// GenericUSB01.
        /// </summary>
        private PublicVariables.SupportedFrames StringToSupportedFrames(string frameType)
        {
            try
            {
                // ToUpper uses the current culture. The case labels are plain ASCII.
                switch (frameType.ToUpper())
                {
                    case "PHILIPS01":
                        return PublicVariables.SupportedFrames.Philips01;

                    case "PHILIPS02":
                        return PublicVariables.SupportedFrames.Philips02;

                    // The catch-all default means a misspelled frame type silently behaves as a
                    // generic USB frame.
                    default: //Generic
                        return PublicVariables.SupportedFrames.GenericUSB01;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "StringToSupportedFrames()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached only after an exception, with the same value as the default case.
            return PublicVariables.SupportedFrames.GenericUSB01;
        }

        /// <summary>
        /// Only "RANDOM", in any case, gives Random. Every other value, and the exception path,
        /// gives Sequential.
        /// </summary>
        private PublicVariables.PhotoOrder StringToPhotoOrder(string order)
        {
            try
            {
                switch (order.ToUpper())
                {
                    case "RANDOM":
                        return PublicVariables.PhotoOrder.Random;

                    default: //Sequential
                        return PublicVariables.PhotoOrder.Sequential;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "StringToPhotoOrder()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return PublicVariables.PhotoOrder.Sequential;
        }

        /// <summary>
        /// "SMALL", "MEDIUM" and "LARGE", in any case, map to their sizes. Anything else, including
        /// an exception, gives Original, the size DownloadPhotos fetches through OriginalUrl.
        /// </summary>
        private PublicVariables.PhotoSize StringToPhotoSize(string photoSize)
        {
            try
            {
                // The chosen size later picks which URL DownloadPhotos requests for every photo.
                switch (photoSize.ToUpper())
                {
                    case "SMALL":
                        return PublicVariables.PhotoSize.Small;

                    case "MEDIUM":
                        return PublicVariables.PhotoSize.Medium;

                    case "LARGE":
                        return PublicVariables.PhotoSize.Large;

                    default: //Original
                        return PublicVariables.PhotoSize.Original;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "StringToPhotoSize()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return PublicVariables.PhotoSize.Original;
        }
        
        /// <summary>
        /// Applies a FormMode to the action button. When called from a background thread it
        /// re-invokes itself on the UI thread and returns. The switch then sets Enabled and Text as
        /// the single definition of what the next click does.
        /// </summary>
        private void SetFormState(FormMode mode)
        {
            try
            {
                #region InvokeRequired

                // Invoke is synchronous: the calling thread waits until the UI thread has applied
                // the mode, so the steps that follow see the updated button.
                if (this.InvokeRequired == true)
                {
                    // The mode travels boxed in an object array and is unboxed by the delegate
                    // call on the UI thread.
                    this.Invoke(new SetFormStateDelegate(this.SetFormState), new object[] { mode });
                    return;
                }

                #endregion

                // Each string set here must match a case label in actionButton_Click.
                switch (mode)
                {
                    case FormMode.Waiting:
                        actionButton.Enabled = true;
                        actionButton.Text = "Select Frame";

                        break;

                    case FormMode.Ready:
                        actionButton.Enabled = true;
                        actionButton.Text = "Update Frame";

                        break;

                    case FormMode.Busy:
                        actionButton.Enabled = true;
                        actionButton.Text = "Cancel";

                        break;

                    // An empty, disabled button prevents any action while drives are being probed.
                    case FormMode.Scanning:
                        actionButton.Enabled = false;
                        actionButton.Text = String.Empty;

                        break;

                    case FormMode.Complete:
                        actionButton.Enabled = true;
                        actionButton.Text = "Close";

                        break;

                    // Disabled while the Cancel handler waits for the update thread to stop, so
                    // the click cannot repeat.
                    case FormMode.Cancelling:
                        actionButton.Enabled = false;
                        actionButton.Text = "Cancelling";

                        break;

                    default:

                        break;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "SetFormState()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sets the main status line, in red for errors and blue otherwise. It marshals itself onto
        /// the UI thread the same way SetFormState does.
        /// </summary>
        private void UpdateStatusLabelText(string status, bool error)
        {
            try
            {
                #region InvokeRequired

                if (this.InvokeRequired == true)
                {
                    this.Invoke(new UpdateStatusLabelTextDelegate(this.UpdateStatusLabelText),
                        new object[] { status, error });
                    return;
                }

                #endregion

                // The label has a fixed size, so long messages wrap. DownloadPhotos puts a line
                // break in its text for this reason.
                statusLabel.Text = status;

                // The colour is set on every call, so an error colour never lingers into the next
                // normal message.
                if (error)
                {
                    statusLabel.ForeColor = System.Drawing.Color.Red;
                }
                else
                {
                    statusLabel.ForeColor = System.Drawing.Color.Blue;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "UpdateStatusLabelText()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on updateFrameThread and performs the whole update as nested checks: shortcuts,
        /// frame directory, temporary directory, authentication, set lookup, counting, download,
        /// delete, copy, frame-specific tasks and cleanup. Each failed step sets a red status and
        /// icon and falls through to the shared reset at the end. Only the fully successful path
        /// returns early, leaving Complete mode with a Close button.
        /// </summary>
        private void UpdateFrame()
        {
            try
            {
                // Switches the button to Cancel, the only way the user can interrupt this thread.
                SetFormState(FormMode.Busy);

                // The task bar stays a marquee until the photo count is known, then it is
                // recalibrated for the download.
                CalibrateProgressBar(ref taskProgressBar, 1, 0, 0, 1, ProgressBarStyle.Marquee,
                    PublicVariables.marqueeAnimationSpeed, RightToLeft.No);

                // The overall bar's maximum is overallTasks plus additionalTasks. Every
                // PerformProgressBarStep on it advances by one, and PerformStep stops at the
                // maximum.
                CalibrateProgressBar(ref overallProgressBar, 1, 0,  0, 
                    PublicVariables.overallTasks + PublicVariables.additionalTasks, ProgressBarStyle.Continuous,
                    PublicVariables.marqueeAnimationSpeed, RightToLeft.No);

                // Built from the drive letter chosen by detection or selection and the configured
                // photoDirectory. SetFrameSpecificValues may later replace photoDirectory.
                String photoDirectoryPath = Path.Combine(PublicVariables.frameDriveLetter,
                    PublicVariables.photoDirectory);

                // Shortcuts are rewritten on every update when enabled, pointing at the currently
                // running executable.
                UpdateStatusLabelText("Updating application shortcuts...", false);

                // Each status change below is paired with one overall step, so the bar's progress
                // follows the stages.
                PerformProgressBarStep(ref overallProgressBar);

                // Both shortcut methods handle their own errors, so a shortcut failure never stops
                // the update.
                UpdateStartMenuShortcut();

                UpdateDesktopShortcut();

                // Nothing is downloaded unless the configured photo directory already exists on
                // the frame.
                UpdateStatusLabelText("Verifying target path on frame...", false);

                PerformProgressBarStep(ref overallProgressBar);

                // Uses the configured directory as read. A frame-specific override is applied only
                // after downloading.
                if (Directory.Exists(photoDirectoryPath))
                {
                    UpdateStatusLabelText("Creating temporary download directory...", false);

                    PerformProgressBarStep(ref overallProgressBar);

                    // Deleting first removes leftovers from an earlier or aborted run, which would
                    // otherwise be enumerated and copied to the frame.
                    DeleteTempDownloadDirectory();

                    // Proceeds only when the temporary directory exists, because every download
                    // goes into its subfolders.
                    if (CreateTempDownloadDirectory())
                    {
                        // Filled in through the ref parameter by AuthenticateWithFlickr. The same
                        // client is then used for every later call.
                        FlickrNet.Flickr flickr = null;

                        UpdateStatusLabelText("Authenticating with Flickr...", false);

                        SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Flickr,
                            PictureBoxSizeMode.CenterImage, iconSize);

                        PerformProgressBarStep(ref overallProgressBar);

                        // False covers both a thrown exception and a token that did not
                        // authenticate.
                        if (AuthenticateWithFlickr(ref flickr))
                        {
                            #region flushCache

                            // Flushing is optional and adds one extra overall step when enabled.
                            if (PublicVariables.flushCache)
                            {
                                UpdateStatusLabelText("Flushing FlickrNET download cache...", false);

                                SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Delete,
                                    PictureBoxSizeMode.CenterImage, iconSize);

                                PerformProgressBarStep(ref overallProgressBar);

                                // A static call that clears FlickrNet's download cache for all
                                // instances, before any listing queries run.
                                FlickrNet.Flickr.FlushCache();
                            }
                            
                            #endregion

                            // Receives the IDs of the sets whose titles start with the
                            // Flickr2Frame prefix. GetMyPhotosets appends to it.
                            ArrayList photosetIds = new ArrayList();

                            UpdateStatusLabelText("Getting Sets for \"" +
                                PublicVariables.flickrSetPrefix + "\" from Flickr...", false);

                            SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Flickr,
                                        PictureBoxSizeMode.CenterImage, iconSize);

                            PerformProgressBarStep(ref overallProgressBar);

                            // False means the set listing failed. True with an empty list means no
                            // set matched the prefix.
                            if (GetMyPhotosets(ref flickr, ref photosetIds))
                            {
                                // Counting and downloading are skipped when no set matched.
                                if (photosetIds.Count > 0)
                                {
                                    // Passed by ref and accumulated across all sets by the
                                    // counting pass.
                                    int availablePhotoCount = 0;

                                    UpdateStatusLabelText("Counting available photos for \"" +
                                        PublicVariables.flickrSetPrefix + "\" from Flickr...", false);

                                    SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Flickr,
                                        PictureBoxSizeMode.CenterImage, iconSize);

                                    PerformProgressBarStep(ref overallProgressBar);

                                    // A separate counting pass, so the task bar's maximum equals
                                    // the photo count before the download begins stepping it.
                                    if (GetAvailablePhotosFromSets(ref flickr, ref photosetIds, ref availablePhotoCount))
                                    {
                                        // Zero photos across all matched sets ends the update with
                                        // a warning rather than an error.
                                        if (availablePhotoCount > 0)
                                        {
                                            // These static settings apply to all FlickrNet
                                            // clients. They are set here, after the listing and
                                            // counting queries, so they govern the downloads.
                                            FlickrNet.Flickr.CacheDisabled = PublicVariables.flickrNetCacheDisabled;
                                            FlickrNet.Flickr.CacheSizeLimit = PublicVariables.flickrNetCacheSizeLimit;
                                            FlickrNet.Flickr.CacheTimeout = PublicVariables.flickrNetCacheTimeoutSeconds;

                                            // The task bar now counts photos: one step per photo
                                            // that DownloadPhotos visits.
                                            CalibrateProgressBar(ref taskProgressBar, 1, 0, 0, availablePhotoCount,
                                                ProgressBarStyle.Continuous, PublicVariables.marqueeAnimationSpeed,
                                                RightToLeft.No);

                                            // Download failures do not stop the update. The
                                            // directory enumeration below decides what happens
                                            // next.
                                            DownloadPhotos(ref flickr, ref photosetIds, availablePhotoCount);

                                            #region enumerate downloaded photos

                                            // Decides from the files actually on disk, so a
                                            // partial download still proceeds and an empty one
                                            // stops before anything on the frame is deleted.
                                            ArrayList downloadedPhotos = EnumerateFilesInDirectory(
                                                PublicVariables.tempDirPath);

                                            // The check comes before deleting, so a failed
                                            // download never leaves the frame emptied.
                                            if (downloadedPhotos.Count > 0)
                                            {
                                                // the frame's own folder receives the photos, so its old photos are deleted
                                                SetFrameSpecificValues();

                                                // Creates the possibly overridden photo directory.
                                                // CreateDirectory does nothing if it already exists.
                                                Directory.CreateDirectory(Path.Combine(
                                                    PublicVariables.frameDriveLetter, PublicVariables.photoDirectory));

                                                // False means the user declined the confirmation or
                                                // a deletion threw. In both cases nothing is copied.
                                                if (DeletePhotosOnFrame())
                                                {
                                                    UpdateStatusLabelText("Copying new photos to frame...", false);

                                                    SetPictureBoxImage(ref thumbnailPictureBox,
                                                        Properties.Resources.Copy,
                                                        PictureBoxSizeMode.CenterImage, iconSize);

                                                    PerformProgressBarStep(ref overallProgressBar);

                                                    // Files go from the temporary directory to the frame
                                                    // in the order and with the names that
                                                    // CopyPhotosToFrame chooses.
                                                    CopyPhotosToFrame(ref downloadedPhotos);

                                                    UpdateStatusLabelText("Performing frame type " +
                                                        "specific tasks...", false);

                                                    PerformProgressBarStep(ref overallProgressBar);

                                                    // Must run after copying. For Philips02 it writes
                                                    // LONGNAME files into the album folders that were
                                                    // just copied and renames those folders.
                                                    PerformFrameSpecificTasks();

                                                    UpdateStatusLabelText("Deleting temporary " +
                                                        "download directory...", false);

                                                    SetPictureBoxImage(ref thumbnailPictureBox,
                                                        Properties.Resources.Delete,
                                                        PictureBoxSizeMode.CenterImage, iconSize);

                                                    PerformProgressBarStep(ref overallProgressBar);

                                                    // The temporary copies are removed only on success.
                                                    // Failure paths leave them until the next run
                                                    // deletes them at its start.
                                                    DeleteTempDownloadDirectory();

                                                    // Switches the button to Close. The early return
                                                    // below keeps the trailing reset from switching it
                                                    // back to Ready.
                                                    SetFormState(FormMode.Complete);

                                                    UpdateStatusLabelText("Update complete. You may now " +
                                                        "disconnect the frame.", false);

                                                    SetPictureBoxImage(ref thumbnailPictureBox,
                                                        Properties.Resources.Complete,
                                                        PictureBoxSizeMode.CenterImage, iconSize);

                                                    // Skips the shared reset, so the Complete state,
                                                    // status text and icon stay visible.
                                                    return;
                                                }
                                                else
                                                {
                                                    UpdateStatusLabelText("Update cannot continue " +
                                                        "unless existing photos are deleted on frame.", true);

                                                    SetLabelText(ref fileStatusLabel, String.Empty);
                                                    
                                                    SetPictureBoxImage(ref thumbnailPictureBox,
                                                        Properties.Resources.Warning,
                                                        PictureBoxSizeMode.CenterImage, iconSize);
                                                }
                                            }
                                            else
                                            {
                                                UpdateStatusLabelText("No photos were downloaded " +
                                                    "from Flickr.", true);

                                                SetPictureBoxImage(ref thumbnailPictureBox,
                                                    Properties.Resources.Warning,
                                                    PictureBoxSizeMode.CenterImage, iconSize);
                                            }

                                            #endregion
                                        }
                                        else
                                        {
                                            UpdateStatusLabelText("There are no photos available for \"" +
                                                PublicVariables.flickrSetPrefix + "\" on Flickr.", true);

                                            SetPictureBoxImage(ref thumbnailPictureBox,
                                                Properties.Resources.Warning,
                                                PictureBoxSizeMode.CenterImage, iconSize);
                                        }
                                    }
                                    else
                                    {
                                        UpdateStatusLabelText("Error counting photos on Flickr.", true);

                                        SetPictureBoxImage(ref thumbnailPictureBox,
                                            Properties.Resources.Error,
                                            PictureBoxSizeMode.CenterImage, iconSize);
                                    }
                                }
                                else
                                {
                                    UpdateStatusLabelText("No Sets on Flickr for \"" +
                                        PublicVariables.flickrSetPrefix + "\".", true);

                                    SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Warning,
                                            PictureBoxSizeMode.CenterImage, iconSize);
                                }
                            }
                            else
                            {
                                UpdateStatusLabelText("Error querying Photo Set information on Flickr.", true);

                                SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Error,
                                        PictureBoxSizeMode.CenterImage, iconSize);
                            }
                        }
                        else
                        {
                            UpdateStatusLabelText("Error authenticating with Flickr.", true);

                            SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Error,
                                                PictureBoxSizeMode.CenterImage, iconSize);
                        }
                    }
                    else
                    {
                        UpdateStatusLabelText("Error creating temporary download directory.", true);

                        SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Error,
                                PictureBoxSizeMode.CenterImage, iconSize);
                    }
                }
                else
                {
                    UpdateStatusLabelText("Could not locate \"" + 
                        photoDirectoryPath + "\".", true);

                    SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Error,
                                        PictureBoxSizeMode.CenterImage, iconSize);
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "UpdateFrame()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Shared tail for every failure path. The ThreadAbortException path never gets here,
            // because the runtime re-raises the abort after its catch, so the Cancel handler
            // resets the UI itself.
            SetFormState(FormMode.Ready);

            CalibrateProgressBar(ref taskProgressBar, 1, 0, 0, 1, ProgressBarStyle.Continuous,
                PublicVariables.marqueeAnimationSpeed, RightToLeft.No);

            CalibrateProgressBar(ref overallProgressBar, 1, 0, 0, 1, ProgressBarStyle.Continuous,
                PublicVariables.marqueeAnimationSpeed, RightToLeft.No);
        }

        /// <summary>
        /// When createStartMenuShortcut is set, writes Flickr2Frame.lnk into the user's Programs
        /// folder through the Windows Script Host COM object. The shortcut targets the first
        /// command-line argument, the running executable, and is rewritten on every update.
        /// </summary>
        private void UpdateStartMenuShortcut()
        {
            try
            {
                // With the option off, an existing shortcut is left untouched, not removed.
                if (PublicVariables.createStartMenuShortcut)
                {
                    //create a reference to script
                    IWshRuntimeLibrary.WshShell wshShell = new IWshRuntimeLibrary.WshShellClass();

                    //create shortcut
                    IWshRuntimeLibrary.IWshShortcut shortcut =
                        (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(
                        Path.Combine(System.Environment.GetFolderPath(
                        Environment.SpecialFolder.Programs), "Flickr2Frame.lnk"));

                    //provide parameters for shortcut
                    shortcut.TargetPath = Environment.GetCommandLineArgs()[0];
                    // The working directory is the application's base directory, so the shortcut
                    // starts the program where its own files are.
                    shortcut.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    shortcut.Description = "http://album-sync.example/";

                    //create the shortcut
                    shortcut.Save();
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "UpdateStartMenuShortcut()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same as UpdateStartMenuShortcut, but writes to the user's Desktop folder and is gated by
        /// createDesktopShortcut.
        /// </summary>
        private void UpdateDesktopShortcut()
        {
            try
            {
                if (PublicVariables.createDesktopShortcut)
                {
                    //create a reference to script
                    IWshRuntimeLibrary.WshShell wshShell = new IWshRuntimeLibrary.WshShellClass();

                    //create shortcut
                    IWshRuntimeLibrary.IWshShortcut shortcut =
                        (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(
                        Path.Combine(System.Environment.GetFolderPath(
                        Environment.SpecialFolder.Desktop), "Flickr2Frame.lnk"));

                    //provide parameters for shortcut
                    shortcut.TargetPath = Environment.GetCommandLineArgs()[0];
                    shortcut.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    shortcut.Description = "http://album-sync.example/";

                    //create the shortcut
                    shortcut.Save();
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "UpdateDesktopShortcut()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Downloads every photo of each selected set into a subfolder of tempDirPath named after
        /// the set title minus its prefix. Names within a folder are made unique, images are
        /// re-saved as JPEG and shown as thumbnails, and the "n of total" label and task bar are
        /// advanced. A failure inside one set's paging abandons only that set.
        /// </summary>
        private void DownloadPhotos(ref FlickrNet.Flickr flickr, 
            ref ArrayList photosetIds, int totalPhotos)
        {
            try
            {
                // Starts at 1 so the label reads "1 of N" for the first photo. It continues across
                // all sets and counts only photos actually saved.
                int photoCount = 1;

                foreach (string photosetId in photosetIds)
                {
                    // Removes the prefix by length. With prefix "Family", "Flickr2Frame_Family_"
                    // is 20 characters long, so the title "Flickr2Frame_Family_Beach" yields
                    // "Beach". The case-insensitive match in GetMyPhotosets does not change the
                    // length.
                    string photosetTitle = flickr.PhotosetsGetInfo(photosetId).Title.Substring(
                        String.Format("{0}{1}{2}{1}", "Flickr2Frame", "_", PublicVariables.flickrSetPrefix).Length);

                    UpdateStatusLabelText("Downloading photos from\r\"" + photosetTitle + "\"...", false);

                    // The folder name becomes the album name on the frame, because
                    // CopyPhotosToFrame reuses each file's parent folder name.
                    String tmpAlbumDir = Path.Combine(PublicVariables.tempDirPath, photosetTitle);

                    // A title that resolves outside the temporary directory, for example through
                    // "..\" segments or a rooted path, is skipped so nothing is written elsewhere.
                    if (!IsWithinDirectory(PublicVariables.tempDirPath, tmpAlbumDir))
                    {
                        Debug.WriteLine("Skipping set outside download directory: " + photosetTitle);
                        continue;
                    }

                    // Two sets whose stripped titles are equal share one folder. The
                    // name-collision handling below keeps their files apart.
                    if (!Directory.Exists(tmpAlbumDir))
                    {
                        Directory.CreateDirectory(tmpAlbumDir);
                    }

                    // get all pages
                    int pageIndex = 1;
                    // Any exception in this set's paging is swallowed by the empty catch, ending
                    // only this set's loop and moving on to the next set.
                    try
                    {
                        while (true)
                        {
                            // get photos, in page
                            FlickrNet.Photo[] photos = flickr.PhotosetsGetPhotos(photosetId, pageIndex,
                                PublicVariables.photosPerPage).PhotoCollection;

                            // Pages are 1-based and hold at most photosPerPage photos.
                            for (int photoIndex = 0; photoIndex < photos.Length; photoIndex++)
                            {
                                // get the photo
                                FlickrNet.Photo photo = photos[photoIndex];

                                // Stepped before the checks below, so skipped photos still advance
                                // the bar and it tracks photos visited.
                                PerformProgressBarStep(ref taskProgressBar);

                                #region download photo to tmpAlbumDir

                                // The photo's title becomes the file name. ".jpg" is appended
                                // below whatever the source format.
                                string photoFileName = photo.Title;

                                // The same containment check as for sets, applied to the final
                                // file path inside the album folder.
                                if (!IsWithinDirectory(tmpAlbumDir, Path.Combine(tmpAlbumDir, photoFileName + ".jpg")))
                                {
                                    Debug.WriteLine("Skipping photo outside album directory: " + photoFileName);
                                    continue;
                                }

                                // if file name collision
                                if (File.Exists(Path.Combine(tmpAlbumDir, photoFileName + ".jpg")))
                                {
                                    String basePhotoFileName = photoFileName;
                                    // i=1 OK on win XP && vista && win 7
                                    for (int i = 1; File.Exists(Path.Combine(tmpAlbumDir, photoFileName + ".jpg")); i++)
                                    {
                                        // Tries " (1)", " (2)" and so on until a name is free. For
                                        // example, if "Sunset.jpg" and "Sunset (1).jpg" exist, the
                                        // photo is saved as "Sunset (2).jpg".
                                        photoFileName = String.Format("{0} ({1})", basePhotoFileName, i.ToString());
                                    }
                                }

                                //download photo from link above
                                Debug.WriteLine(photoFileName);

                                // Uses the counted total from GetAvailablePhotosFromSets, so the
                                // label shows overall progress across all sets.
                                SetLabelText(ref fileStatusLabel, String.Format("{0} of {1}", photoCount, totalPhotos));

                                Image photoImage = null;

                                // The configured size picks which URL is fetched. Each of the four
                                // PhotoSize values has a case.
                                switch (PublicVariables.photoDownloadSize)
                                {
                                    case PublicVariables.PhotoSize.Small:

                                            photoImage = Image.FromStream(flickr.DownloadPicture(photo.SmallUrl));

                                        break;

                                    case PublicVariables.PhotoSize.Medium:

                                            photoImage = Image.FromStream(flickr.DownloadPicture(photo.MediumUrl));

                                        break;

                                    case PublicVariables.PhotoSize.Large:

                                            photoImage = Image.FromStream(flickr.DownloadPicture(photo.LargeUrl));

                                        break;

                                    case PublicVariables.PhotoSize.Original:

                                            photoImage = Image.FromStream(flickr.DownloadPicture(photo.OriginalUrl));

                                        break;
                                }

                                // Re-encodes as JPEG, so the stored file matches its ".jpg"
                                // extension whatever Flickr served.
                                photoImage.Save(Path.Combine(tmpAlbumDir, photoFileName + ".jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);

                                // SetPictureBoxImage copies the image into a new bitmap on the UI
                                // thread before Invoke returns, so disposing photoImage straight
                                // afterwards does not affect the display.
                                SetPictureBoxImage(ref thumbnailPictureBox, photoImage, PictureBoxSizeMode.Zoom, photoImage.Size);

                                // Releases the decoded image before the next photo. Only the
                                // displayed copy remains.
                                photoImage.Dispose();

                                photoCount++;

                                #endregion
                            }

                            // Advances to the next page of the same set. The short-page check
                            // below decides whether there is one.
                            pageIndex++;

                            // a short page is the last one: ending on an exception would keep Mono from
                            // raising a later ThreadAbortException again, and Cancel would hang
                            if (photos.Length < PublicVariables.photosPerPage)
                            {
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch(InvalidOperationException invalidOperationException)
            {
                // Only exceptions outside the per-set paging try arrive here, for example from
                // PhotosetsGetInfo or folder creation. The per-photo downloads are covered by the
                // empty catch inside.
                MessageBox.Show(invalidOperationException.Message + "\r\r" + "Please make " +
                    "sure you have selected the correct download size applicable to " +
                    "your Flickr account (Free or Pro).", "Invalid Operation",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "DownloadPhotos()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns true when path, once made absolute, is baseDirectory itself or lies below it.
        /// Both paths get exactly one trailing separator, so "C:\dl" does not match "C:\dl2\x":
        /// "C:\dl\" is not a prefix of "C:\dl2\x\". The comparison ignores case.
        /// </summary>
        private static bool IsWithinDirectory(string baseDirectory, string path)
        {
            // Both separator kinds are trimmed, so inputs ending in either one normalise the same
            // way.
            char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // GetFullPath resolves "." and ".." segments before the comparison, which is what
            // catches titles that climb out of the directory.
            string basePath = Path.GetFullPath(baseDirectory).TrimEnd(separators) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;

            // Ordinal comparison avoids culture rules. Ignoring case follows Windows file name
            // matching.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the extra on-frame step for frame types that need one. Only Philips02 does; every
        /// other type leaves the copied files as they are.
        /// </summary>
        private void PerformFrameSpecificTasks()
        {
            try
            {
                // Other enum values fall through the switch with no action.
                switch (PublicVariables.frameType)
                {
                    case PublicVariables.SupportedFrames.Philips02:
                        CreateLONGNAMEFiles();
                        break;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "PerformFrameSpecificTasks()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// For each album folder directly under the photo directory, writes a hidden LONGNAME file
        /// whose text comes from CalculateLONGNAMEText on the folder's current name. It then
        /// renames the folder to a numbered "nnnALBUM" name in the order GetDirectories returns.
        /// The file is written before the rename, so the original album name is still available.
        /// </summary>
        private void CreateLONGNAMEFiles()
        {
            try
            {
                // iterate sub dirs
                int albumNameIndex = 0;
                string photoDirectoryPath = 
                    Path.Combine(PublicVariables.frameDriveLetter,
                    PublicVariables.photoDirectory);

                // Lists only the top level. Photos copied straight into the root (copyAllToRoot)
                // are not affected.
                foreach (String albumAbsPath in Directory.GetDirectories(photoDirectoryPath))
                {
                    // create a file for each album_name
                    StreamWriter writer = new StreamWriter(Path.Combine(albumAbsPath,
                        "LONGNAME"));

                    // If CalculateLONGNAMEText fails it returns null, and the file is left empty.
                    writer.Write(CalculateLONGNAMEText(new DirectoryInfo(albumAbsPath).Name));

                    writer.Close();

                    // Hidden so the frame's file view shows photos only. The attribute is set
                    // after the writer closes the file.
                    File.SetAttributes(Path.Combine(albumAbsPath,
                        "LONGNAME"), FileAttributes.Hidden);

                    // then rename it for an ephemeral order for albums
                    Directory.Move(albumAbsPath, Path.Combine(new DirectoryInfo(albumAbsPath).Parent.FullName, String.Format("{0}{1}",
                        albumNameIndex.ToString().PadLeft(3,
                        Convert.ToChar("0")), "ALBUM")));
                    // The index pads to three digits, so the first folder becomes "000ALBUM" and
                    // the eighth "007ALBUM".
                    albumNameIndex++;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "CreateLONGNAMEFiles()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
                
        /// <summary>
        /// Orders the downloaded files, optionally moves the newest latestPhotoCount photos to the
        /// front, then copies each file to the frame while free space allows. The destination is
        /// the photo directory itself or an album subfolder. The file name is kept or generated,
        /// and existing files are overwritten.
        /// </summary>
        private void CopyPhotosToFrame(ref ArrayList downloadedPhotos)
        {
            try
            {
                // One task step per downloaded file, including files later skipped for lack of
                // space.
                CalibrateProgressBar(ref taskProgressBar, 1, 0, 0, downloadedPhotos.Count,
                    ProgressBarStyle.Continuous, PublicVariables.marqueeAnimationSpeed, RightToLeft.No);

                int photoCount = 1;

                // Random order uses the in-place shuffle below. Sequential order sorts by full
                // path, which groups files by album folder and then by file name.
                if (PublicVariables.photoOrder == PublicVariables.PhotoOrder.Random)
                {
                    ShuffleInPlace(ref downloadedPhotos);
                }
                else
                {
                    // ArrayList.Sort on strings uses the default comparer, so the order follows
                    // the current culture's string ordering.
                    downloadedPhotos.Sort();
                }
                
                // Applies only when latestPhotoCount is between 1 and the file count minus one.
                // For example, with 10 files and a count of 3, every file's date is read, and the
                // three newest move to positions 0 to 2, newest first. The others keep their
                // relative order after them.
                if(PublicVariables.latestPhotoCount > 0 && PublicVariables.latestPhotoCount < downloadedPhotos.Count)
                {
                    ArrayList f2fphotos = new ArrayList();
                    
                    foreach(string downloadedPhoto in downloadedPhotos)
                    {
                        F2FPhoto f2fPhoto = new F2FPhoto();
                        
                        f2fPhoto.path = downloadedPhoto;
                        // The using block releases the image so the file is not locked when it is
                        // copied below.
                        using (Image photoImage = Image.FromFile(downloadedPhoto))
                        {
                            f2fPhoto.dateTaken = DateTaken(photoImage);
                        }
                        
                        f2fphotos.Add(f2fPhoto);
                    }
                    
                    // The Desc comparer puts the newest first. Files without a readable date get
                    // DateTime.MinValue and sort last.
                    f2fphotos.Sort(new F2FPhoto.Desc());
                    
                    // The loop bound is within range because the check above guarantees
                    // latestPhotoCount is smaller than the file count.
                    for(int i = 0; i < PublicVariables.latestPhotoCount; i++)
                    {
                        Debug.WriteLine(String.Format("{0}\t{1}", i, ((F2FPhoto)f2fphotos[i]).path));
                        
                        // Remove takes the path out of its current position and Insert puts it at
                        // index i. Positions 0 to i-1 already hold the newer photos, so the
                        // newest-first order builds up at the front.
                        downloadedPhotos.Remove(((F2FPhoto)f2fphotos[i]).path);
                        downloadedPhotos.Insert(i, ((F2FPhoto)f2fphotos[i]).path);
                    }
                }

                // Files are copied in the final order. With autoNamePhotos, this order becomes the
                // numbering order on the frame.
                for (int i = 0; i < downloadedPhotos.Count; i++)
                {
                    PerformProgressBarStep(ref taskProgressBar);
                    
                    string photoDestinationPath = null;
                                      
                    string photoDirectoryPath =
                        Path.Combine(PublicVariables.frameDriveLetter,
                        PublicVariables.photoDirectory);
                    
                    // copyAllToRoot puts every file flat in the photo directory. Otherwise the
                    // file goes into a subfolder named after its temporary album folder.
                    if (PublicVariables.copyAllToRoot)
                    {
                        photoDestinationPath = photoDirectoryPath;
                    }
                    else
                    {
                        // The parent folder name here is the stripped set title that
                        // DownloadPhotos created.
                        photoDestinationPath = Path.Combine(photoDirectoryPath, 
                        new DirectoryInfo(downloadedPhotos[i].ToString()).Parent.Name);
                    }

                    // Copies only if the free space, less the leaveFreeOnFrame reserve (in the
                    // same bytes unit as AvailableFreeSpace), is larger than the file. A file that
                    // does not fit is skipped and smaller ones after it may still be copied.
                    if (new DriveInfo(PublicVariables.frameDriveLetter).AvailableFreeSpace - PublicVariables.leaveFreeOnFrame > 
                        new FileInfo(downloadedPhotos[i].ToString()).Length)
                    {
                        if (!Directory.Exists(photoDestinationPath))
                        {
                            Directory.CreateDirectory(photoDestinationPath);
                        }
                        
                        String photoFileName = null;
                        // autoNamePhotos numbers files per destination folder from the count of
                        // files already there. For example, prefix "Phi_", 4 digits and 12
                        // existing files give "Phi_0013.jpg".
                        if (PublicVariables.autoNamePhotos)
                        {
                            // The original extension is kept, which is ".jpg" for everything
                            // DownloadPhotos saved.
                            photoFileName = String.Format("{0}{1}{2}",
                                PublicVariables.photoNamePrefix,
                                (Directory.GetFiles(photoDestinationPath).Length + 1)
                                    .ToString().PadLeft(PublicVariables.photoNameSuffixDigits, Convert.ToChar("0")),
                                        new FileInfo(downloadedPhotos[i].ToString()).Extension);
                        }
                        else
                        {
                            // Without auto-naming the downloaded name is kept. With copyAllToRoot,
                            // equal names from different albums overwrite one another.
                            photoFileName = new FileInfo(downloadedPhotos[i].ToString()).Name;
                        }
                        
                        SetLabelText(ref fileStatusLabel,
                            String.Format("{0} of {1}", 
                            photoCount.ToString(), downloadedPhotos.Count));

                        // Overwrite is enabled, so an existing file with the same name on the
                        // frame is replaced.
                        File.Copy(downloadedPhotos[i].ToString(), 
                            Path.Combine(photoDestinationPath, photoFileName), true);
                        
                        photoCount++;
                    }
                }

                // Clears the per-file label once all files have been handled.
                SetLabelText(ref fileStatusLabel, String.Empty);
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "CopyPhotosToFrame()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows the ConfirmDelete dialog on the UI thread and returns its result. When the user
        /// confirms and ticks the hide option, it records hide_delete_warning = true in the local
        /// application XML, so ShowDeleteWarning stops asking. Any failure returns Cancel, which
        /// DeletePhotosOnFrame treats as a refusal.
        /// </summary>
        private DialogResult ShowConfirmDeleteDialog(string deleteDirectory)
        {
            try
            {
                #region InvokeRequired

                // The call from the update thread is marshalled and the calling thread waits for
                // the modal dialog to close. The boxed DialogResult is cast back.
                if (this.InvokeRequired == true)
                {
                    return (DialogResult)this.Invoke(new ShowConfirmDeleteDialogDelegate(
                        this.ShowConfirmDeleteDialog), new object[] { deleteDirectory });
                }

                DialogResult result;

                #endregion

                // The dialog receives the directory to be emptied so it can display it.
                ConfirmDelete confirmDelete = new ConfirmDelete(deleteDirectory);

                result = confirmDelete.ShowDialog();

                #region hide future warnings

                // The preference is saved only on OK. Ticking the option and then cancelling saves
                // nothing.
                if (result == DialogResult.OK && confirmDelete.HideFutureWarnings)
                {
                    WriteToLocalAppXml("hide_delete_warning", "true");
                }

                #endregion
                
                return result;
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "ShowConfirmDeleteDialog()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached only after an exception inside the try.
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Empties the frame's photo directory: every file at any depth, then every subfolder tree.
        /// The directory itself stays. Unless warnings are suppressed, the user must first confirm.
        /// Returns false on refusal or on any exception.
        /// </summary>
        private bool DeletePhotosOnFrame()
        {
            try
            {
                // Returns true unless the local XML says hide_delete_warning is true.
                if (ShowDeleteWarning()) // beyond showing once
                {
                    UpdateStatusLabelText("Waiting for deletion confirmation...", false);

                    SetLabelText(ref fileStatusLabel, String .Empty);

                    SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Warning,
                        PictureBoxSizeMode.CenterImage, iconSize);

                    CalibrateProgressBar(ref taskProgressBar, 1, 0, 0, 1, ProgressBarStyle.Continuous,
                        PublicVariables.marqueeAnimationSpeed, RightToLeft.No);

                    // The path is built by direct concatenation, which works because
                    // frameDriveLetter always ends with a backslash, for example "E:\" +
                    // "DCIM\100FRAME".
                    if (ShowConfirmDeleteDialog(PublicVariables.frameDriveLetter + 
                        PublicVariables.photoDirectory) != DialogResult.OK)
                    {
                        return false;
                    }
                }

                // Reached either after a confirmation or directly when warnings are suppressed.
                UpdateStatusLabelText("Deleting current photos on frame...", false);

                SetPictureBoxImage(ref thumbnailPictureBox, Properties.Resources.Delete,
                    PictureBoxSizeMode.CenterImage, iconSize);

                PerformProgressBarStep(ref overallProgressBar);

                String photoDirectoryPath =
                    Path.Combine(PublicVariables.frameDriveLetter,
                    PublicVariables.photoDirectory);
                
                // The recursive enumeration gives the exact count used to size the task bar and
                // the "n of m" label.
                ArrayList contents = EnumerateFilesInDirectory(photoDirectoryPath);

                CalibrateProgressBar(ref taskProgressBar, 1, 0, 0, contents.Count, ProgressBarStyle.Continuous,
                    PublicVariables.marqueeAnimationSpeed, RightToLeft.No);
                
                int photoCount = 1;

                // Files are deleted one by one so progress can be shown. The folders are removed
                // afterwards in one recursive call each.
                foreach (string file in contents)
                {
                    SetLabelText(ref fileStatusLabel, String.Format(
                            "{0} of {1}", photoCount.ToString(), contents.Count));

                    PerformProgressBarStep(ref taskProgressBar);

                    Debug.WriteLine(file);

                    File.Delete(file);
                    
                    photoCount++;
                }
                
                // Only top-level subfolders are listed. The recursive delete of each removes
                // everything beneath it, including folders left empty by the loop above.
                String[] dirs = Directory.GetDirectories(photoDirectoryPath);

                foreach (string dir in dirs)
                {
                    // true makes the delete recursive. Without it a folder that still had contents
                    // would throw.
                    Directory.Delete(dir, true);
                }

                SetLabelText(ref fileStatusLabel, String.Empty);
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "DeletePhotosOnFrame()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                // A partial deletion still returns false, so UpdateFrame copies nothing onto a
                // half-emptied frame.
                return false;
            }

            // Reached only when no exception occurred during deletion.
            return true;
        }

        /// <summary>
        /// Replaces the naming, layout, reserve-space and photo-directory settings with fixed
        /// values for the Philips frame types. Other types keep the loaded configuration.
        /// UpdateFrame calls it after downloading and before deleting, so the overrides govern
        /// deletion, copying and LONGNAME creation.
        /// </summary>
        private void SetFrameSpecificValues()
        {
            try
            {
                // GenericUSB01 reaches the default case and changes nothing.
                switch (PublicVariables.frameType)
                {
                    case PublicVariables.SupportedFrames.Philips01:

                        // Auto-naming with "Phi_" and 4 digits gives names such as "Phi_0001.jpg".
                        PublicVariables.autoNamePhotos = true;
                        PublicVariables.photoNamePrefix = "Phi_";
                        PublicVariables.photoNameSuffixDigits = 4;
                        // Philips01 receives every photo in a single folder.
                        PublicVariables.copyAllToRoot = true;
                        PublicVariables.leaveFreeOnFrame = 256;
                        // Overrides the configured directory. UpdateFrame creates this directory
                        // if it is missing.
                        PublicVariables.photoDirectory = "DCIM\\100FRAME";

                        break;

                    case PublicVariables.SupportedFrames.Philips02:

                        PublicVariables.autoNamePhotos = true;
                        PublicVariables.photoNamePrefix = "Phi_";
                        PublicVariables.photoNameSuffixDigits = 4;
                        // Philips02 keeps album subfolders, which CreateLONGNAMEFiles then
                        // renames.
                        PublicVariables.copyAllToRoot = false;
                        PublicVariables.leaveFreeOnFrame = 256;
                        // The album folders are created beneath this directory at the root of the
                        // frame's drive.
                        PublicVariables.photoDirectory = "ALBUM";

                        break;

                    default:
                        break;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "SetFrameSpecificValues()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Counts the photos in all selected sets by requesting every page and adding the page
        /// lengths into availablePhotoCount. A set that throws keeps whatever it had already
        /// counted. Returns true unless an exception escapes the per-set try.
        /// </summary>
        private bool GetAvailablePhotosFromSets(
            ref FlickrNet.Flickr flickr, ref ArrayList photosetIds,
            ref int availablePhotoCount)
        {
            try
            {
                foreach (string photosetId in photosetIds)
                {
                    // get photos, in page
                    int pageIndex = 1;
                    int pageLength;
                    try
                    {
                        // Stops after the first page shorter than photosPerPage. With 500 per
                        // page, a set of 1200 reads pages of 500, 500 and 200. A set of exactly
                        // 1000 also requests a third page, which is expected to come back empty.
                        do
                        {
                            // Only the length is kept here. The photos are requested again page by
                            // page when they are downloaded.
                            pageLength = flickr.PhotosetsGetPhotos(photosetId, pageIndex,
                                PublicVariables.photosPerPage).PhotoCollection.Length;
                            // The accumulation goes through the caller's variable, so it keeps
                            // growing across sets.
                            availablePhotoCount += pageLength;

                            Debug.WriteLine(availablePhotoCount);

                            pageIndex++;
                        } while (pageLength == PublicVariables.photosPerPage); // a short page is the last one, as in DownloadPhotos()
                    }
                    catch
                    {
                    }
                }

                // Reached even if some sets failed inside their empty catch, so true does not mean
                // every set was counted.
                return true;
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "GetAvailablePhotosFromSets()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Lists the photosets of flickrUserId and appends the IDs of those whose titles start with
        /// "Flickr2Frame_" + prefix + "_", ignoring case. With prefix "Family",
        /// "flickr2frame_FAMILY_Beach" matches, but "Flickr2Frame_Family" without the final
        /// underscore does not.
        /// </summary>
        private bool GetMyPhotosets(ref FlickrNet.Flickr flickr, ref ArrayList photosetIds)
        {
            try
            {
                // One call returns the user's sets. The ID list keeps the order of the returned
                // collection.
                foreach (FlickrNet.Photoset photoset in flickr.PhotosetsGetList(
                    PublicVariables.flickrUserId).PhotosetCollection)
                {
                    Debug.WriteLine(photoset.Title);

                    // Both sides are upper-cased, so the prefix typed in the configuration may use
                    // any case.
                    if (photoset.Title.ToUpper().StartsWith(
                        String.Format("{0}{1}{2}{1}", "Flickr2Frame", "_",
                        PublicVariables.flickrSetPrefix).ToUpper()))
                    {
                        // Appends to the caller's list, which UpdateFrame passes in empty.
                        photosetIds.Add(photoset.PhotosetId);
                    }
                }

                return true;
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "GetMyPhotosets()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Builds a FlickrNet client from the decrypted key, shared secret and token, and reports
        /// whether it is authenticated. The client is assigned to the ref parameter before the
        /// check, so the caller holds it even when the result is false.
        /// </summary>
        private bool AuthenticateWithFlickr(ref FlickrNet.Flickr flickr)
        {
            try
            {
                // All three credentials come from ReadConfigXml.
                flickr = new FlickrNet.Flickr(PublicVariables.flickrApiKey,
                    PublicVariables.flickrSharedSecret, PublicVariables.flickrAuthenticationToken);

                // False here means the client was built but the token did not authenticate.
                return flickr.IsAuthenticated;
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "AuthenticateWithFlickr()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Makes sure tempDirPath exists. It returns false only when creating the directory throws.
        /// </summary>
        private bool CreateTempDownloadDirectory()
        {
            try
            {
                // An existing directory is accepted as it is. UpdateFrame deletes it just before
                // this call so that it starts empty.
                if (!Directory.Exists(PublicVariables.tempDirPath))
                {
                    Directory.CreateDirectory(PublicVariables.tempDirPath);
                }

                return true;
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "CreateTempDownloadDirectory()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Recursively removes tempDirPath if present. UpdateFrame calls it before downloading and
        /// after a successful copy.
        /// </summary>
        private void DeleteTempDownloadDirectory()
        {
            try
            {
                // A missing directory is not an error.
                if (Directory.Exists(PublicVariables.tempDirPath))
                {
                    Directory.Delete(PublicVariables.tempDirPath, true);
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "DeleteTempDownloadDirectory()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shuffles the list in place with the Fisher-Yates method: from the last index down to 1,
        /// swap each element with a random index from 0 to that index inclusive. With 3 items,
        /// index 2 swaps with 0, 1 or 2, then index 1 with 0 or 1. Lists of 0 or 1 items stay
        /// unchanged.
        /// </summary>
        private void ShuffleInPlace(ref ArrayList source)
        {
            try
            {
                // A new time-seeded generator is created on each call.
                Random rand = new Random();

                // Stops at n > 0, since index 0 has nothing left to swap with.
                for (int n = source.Count - 1; n > 0; --n)
                {
                    // Next(n + 1) returns 0..n, so an element may stay where it is, which keeps
                    // every order equally likely.
                    int k = rand.Next(n + 1);
                    Object temp = source[n];
                    source[n] = source[k];
                    source[k] = temp;
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "ShuffleInPlace()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
                
        /// <summary>
        /// Resets a progress bar's value, step, range, style, marquee speed and fill direction in
        /// one call, marshalled to the UI thread when needed. Every calibration in the form uses
        /// step 1, so each PerformProgressBarStep adds one.
        /// </summary>
        private void CalibrateProgressBar(ref ProgressBar progressBar, int step, int value, 
            int minimum, int maximum, ProgressBarStyle style, int marqueeAnimationSpeed, 
            RightToLeft rightToLeft)
        {
            try
            {
                #region InvokeRequired

                // The ref parameter is boxed into the argument array. The bar reaches the UI
                // thread as the same control instance.
                if (this.InvokeRequired == true)
                {
                    this.Invoke(new CalibrateProgressBarDelegate(this.CalibrateProgressBar),
                        new object[] { progressBar, step, value, minimum, maximum, style,
                            marqueeAnimationSpeed, rightToLeft });
                    return;
                }

                #endregion

                // The value is assigned before the new minimum and maximum.
                progressBar.Value = value;
                progressBar.Step = step;
                progressBar.Minimum = minimum;
                progressBar.Maximum = maximum;
                progressBar.Style = style;
                progressBar.MarqueeAnimationSpeed = marqueeAnimationSpeed;
                progressBar.RightToLeft = rightToLeft;
                // RightToLeftLayout mirrors the bar only when RightToLeft is Yes, so both settings
                // always move together.
                progressBar.RightToLeftLayout = (rightToLeft == RightToLeft.Yes) ? true : false;
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "CalibrateProgressBar()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Advances a bar by its Step, marshalled to the UI thread when needed. PerformStep stops
        /// at Maximum, so extra steps beyond the calibrated count leave the bar full.
        /// </summary>
        private void PerformProgressBarStep(ref ProgressBar progressBar)
        {
            try
            {
                #region InvokeRequired

                if (this.InvokeRequired == true)
                {
                    this.Invoke(new PerformProgressBarStepDelegate(this.PerformProgressBarStep),
                        new object[] { progressBar });
                    return;
                }

                #endregion

                // Has no visible effect on a bar in marquee style, such as the task bar before the
                // photo count is known.
                progressBar.PerformStep();
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "PerformProgressBarStep()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clicks a button programmatically on the UI thread. RunWorkerCompleted uses it to start
        /// an update automatically.
        /// </summary>
        private void PerformButtonClick(ref Button button)
        {
            try
            {
                #region InvokeRequired

                if (this.InvokeRequired == true)
                {
                    this.Invoke(new PerformButtonClickDelegate(this.PerformButtonClick), new object[] { button });
                    return;
                }

                #endregion

                // PerformClick raises the normal Click event, so actionButton_Click dispatches on
                // the button's current text.
                button.PerformClick();
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "PerformButtonClick()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds the LONGNAME text for an album name. Characters outside the allowed set become
        /// "_", and the result is truncated, summed into a checksum starting at 800, and formatted
        /// as the name padded to 24 characters plus the checksum left-padded with zeros to 4
        /// digits. For example, "AB" gives 800 + 1 + 2 = 803, then +32 for the second character's
        /// non-digit rule, so the text is "AB", 22 spaces and "0835".
        /// </summary>
        public string CalculateLONGNAMEText(string albumName)
        {
            try
            {
                // The running total starts from this base before any character is added or
                // subtracted.
                int hexTotal = 800;
                // Characters found in lookup1 add their 1-based position. Characters found in
                // lookup2 subtract theirs. The "#" entries fill positions and are never kept in a
                // name, because "#" is mapped to "_".
                string lookup1 = "ABCDEFGHIJKLMNOPQRSTUVWXYZ####_#abcdefghijklmnopqrstuvwxyz";
                string lookup2 = "#################.#,##########!";
                string resultStr = String.Empty;

                // copy each char
                for (int cc = 0; cc <= albumName.Trim().Length - 1; cc++)
                {
                    // A character is kept if it is a digit, a space, or appears in either lookup
                    // string and is not "#". Anything else becomes "_".
                    if (char.IsNumber(Convert.ToChar(albumName.Substring(cc, 1))) ||
                        albumName.Substring(cc, 1) == " " || ((lookup1.IndexOf(
                            albumName.Substring(cc, 1)) != -1 || lookup2.IndexOf(
                                albumName.Substring(cc, 1)) != -1) &&
                        albumName.Substring(cc, 1) != "#"))
                    {
                        // Built one character at a time, so the result is as long as the trimmed
                        // name.
                        resultStr += albumName.Substring(cc, 1);
                    }
                    else
                    {
                        // The replacement "_" itself appears in lookup1, so it also contributes to
                        // the total.
                        resultStr += "_";
                    }
                }
                // Names longer than 18 characters are cut to their first 17. Names of exactly 18
                // are kept whole.
                if (resultStr.Length > 18)
                {
                    resultStr = resultStr.Substring(0, 17);
                }
                // -- add together chars for hex value totals
                // ---- for /^[A-Z#_#a-z]$/
                for (int cc = 0; cc <= resultStr.Trim().Length - 1; cc++)
                {
                    // For example, "A" is at index 0 of lookup1 and adds 1, and "B" adds 2.
                    if (lookup1.IndexOf(resultStr.Substring(cc, 1)) > -1)
                    {
                        hexTotal = hexTotal + (lookup1.IndexOf(resultStr.Substring(cc, 1), System.StringComparison.CurrentCulture) + 1);
                    }
                }
                // ---- for /^[#,.!]$/
                for (int cc = 0; cc <= resultStr.Trim().Length - 1; cc++)
                {
                    // Characters in lookup2 lower the total by their 1-based position.
                    if (lookup2.IndexOf(resultStr.Substring(cc, 1)) > -1)
                    {
                        hexTotal = hexTotal - (lookup2.IndexOf(resultStr.Substring(cc, 1), System.StringComparison.CurrentCulture) + 1);
                    }
                }
                // ---- for /^[0-9 ]$/
                if (resultStr.Trim().Length > 1)
                {
                    // Starts at index 1, so the first character never takes part in this pass.
                    for (int cc = 1; cc <= resultStr.Trim().Length - 1; cc++)
                    {
                        if (char.IsNumber(Convert.ToChar(resultStr.Substring(cc, 1))))
                        {
                            // A digit adds its value plus 16. For example, "A1" gives 801 from
                            // "A", then 1 + 16 for "1", totalling 818.
                            hexTotal = hexTotal + Convert.ToInt16(resultStr.Substring(cc, 1)) + 16;
                        }
                        else if (resultStr.Substring(cc, 1) == " ")
                        {
                        }
                        else
                        {
                            // Every non-digit, non-space character after the first adds 32 here,
                            // on top of any lookup contribution it already made.
                            hexTotal = hexTotal + 32;
                        }
                    }
                }
                // -- zero-pad to appropriate fixed widths
                return resultStr.PadRight(24) +
                    hexTotal.ToString().PadLeft(4, Convert.ToChar("0"));
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "CalculateLONGNAMEText()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Null is returned only after an exception. CreateLONGNAMEFiles then writes an empty
            // file.
            return null;
        }

        /// <summary>
        /// Returns every file path under directory, recursively: the directory's own files first,
        /// then each subfolder's files depth-first. A missing directory gives an empty list. An
        /// exception returns whatever had been collected so far.
        /// </summary>
        private ArrayList EnumerateFilesInDirectory(String directory)
        {
            ArrayList contents = new ArrayList();
            
            try
            {
                // The existence check makes a missing photo or temporary directory count as empty
                // rather than as an error.
                if (Directory.Exists(directory))
                {
                    if (Directory.GetFiles(directory).Length > 0)
                    {
                        // Files come back in the order Directory.GetFiles returns them.
                        // CopyPhotosToFrame re-orders them anyway.
                        foreach (String file in Directory.GetFiles(directory))
                        {
                            contents.Add(file);
                        }
                    }
                    if (Directory.GetDirectories(directory).Length > 0)
                    {
                        foreach (String deeperDirectory in Directory.GetDirectories(directory))
                        {
                            // Recursion depth follows folder depth. Each subfolder's full list is
                            // appended in place.
                            contents.AddRange(EnumerateFilesInDirectory(deeperDirectory));
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "EnumerateFilesInDirectory()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Never null, so callers can use Count directly.
            return contents;
        }

        /// <summary>
        /// Sets a label's text on the UI thread. The update thread uses it for the "n of m" file
        /// counter.
        /// </summary>
        private void SetLabelText(ref Label label, string text)
        {
            try
            {
                #region InvokeRequired

                if (this.InvokeRequired == true)
                {
                    this.Invoke(new SetLabelTextDelegate(this.SetLabelText), new object[] { label, text });
                    return;
                }

                #endregion

                label.Text = text;
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "SetLabelText()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows a copy of image in the picture box, scaled to size, on the UI thread, then
        /// disposes the bitmap it replaces. Because only copies are displayed, callers keep
        /// ownership of their images and may dispose them, as DownloadPhotos does.
        /// </summary>
        private void SetPictureBoxImage(ref PictureBox pictureBox, Image image, 
            PictureBoxSizeMode sizeMode, Size size)
        {
            try
            {
                #region InvokeRequired

                if (this.InvokeRequired == true)
                {
                    this.Invoke(new SetPictureBoxImageDelegate(this.SetPictureBoxImage),
                        new object[] { pictureBox, image, sizeMode, size });
                    return;
                }

                #endregion

                // The current image is captured before it is replaced, so it can be released after
                // the swap.
                Image previousImage = pictureBox.Image;

                pictureBox.SizeMode = sizeMode;
                // new Bitmap(image, size) resamples to the requested size: icons to 200 by 200,
                // photos at their own size with Zoom fitting them into the box.
                pictureBox.Image = new Bitmap(image, size);

                // Null only before the first image is shown, since the designer sets no initial
                // image.
                if (previousImage != null)
                {
                    previousImage.Dispose();
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "SetPictureBoxImage()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the project's home page by starting a process whose file name is the address,
        /// which lets the shell open the default handler.
        /// </summary>
        private void homeLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The Process object is not kept. Only the launch matters.
                Process process = new Process();
                process.StartInfo.FileName = "http://album-sync.example/";
                process.Start();
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "homeLinkLabel_LinkClicked()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns false only when the local application XML exists and its
        /// flickr2frame/hide_delete_warning element parses as true. A missing file gives true. A
        /// file without that element throws inside the try, shows a message and also gives true.
        /// </summary>
        private bool ShowDeleteWarning()
        {
            try
            {
                // This is the per-user file under localAppDirPath, not the configuration file on
                // the frame, although both share the same name.
                if (File.Exists(Path.Combine(PublicVariables.localAppDirPath, "Flickr2Frame.xml")))
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(Path.Combine(PublicVariables.localAppDirPath, "Flickr2Frame.xml"));

                    // Convert.ToBoolean accepts "true" or "false" in any case. Other text throws
                    // and falls through to showing the warning.
                    return !Convert.ToBoolean(xml.SelectSingleNode(
                        "flickr2frame/hide_delete_warning").InnerText);
                }
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "ShowDeleteWarning()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The default is to show the warning, so deletion is confirmed unless the user
            // explicitly suppressed it.
            return true;
        }

        /// <summary>
        /// Creates localAppDirPath if needed and writes an XML file containing only an empty
        /// flickr2frame root, replacing any existing file.
        /// </summary>
        private void CreateLocalAppXmlFile()
        {
            try
            {
                if (!Directory.Exists(PublicVariables.localAppDirPath))
                {
                    Directory.CreateDirectory(PublicVariables.localAppDirPath);
                }
                
                XmlDocument xml = new XmlDocument();
                // The root name must match the "flickr2frame/..." XPath used by the readers and
                // the writer.
                xml.LoadXml("<flickr2frame />");

                xml.Save(Path.Combine(PublicVariables.localAppDirPath, "Flickr2Frame.xml"));
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "CreateLocalAppXmlFile()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Stores value as the text of a child element nodeName under the flickr2frame root of the
        /// local XML, creating the file and the element if missing. For example,
        /// ("hide_delete_warning", "true") on a fresh file produces a root holding one
        /// hide_delete_warning element with the text true.
        /// </summary>
        private void WriteToLocalAppXml(string nodeName, string value)
        {
            try
            {
                // Makes sure there is a root element for the append below.
                if (!File.Exists(Path.Combine(PublicVariables.localAppDirPath, "Flickr2Frame.xml")))
                {
                    CreateLocalAppXmlFile();
                }

                XmlDocument xml = new XmlDocument();
                xml.Load(Path.Combine(PublicVariables.localAppDirPath, "Flickr2Frame.xml"));

                XmlNode node;

                // nodeName is used both in the XPath and as an element name, so it must be a valid
                // XML name.
                if (xml.SelectSingleNode(String.Format("flickr2frame/{0}", nodeName))
                    == null)
                {
                    node = xml.CreateElement(nodeName);

                    xml.DocumentElement.AppendChild(node);
                }
                else
                {
                    node = xml.SelectSingleNode(String.Format("flickr2frame/{0}", nodeName));
                }

                // An existing element's text is replaced, so repeated writes never create
                // duplicates.
                node.InnerText = value;

                xml.Save(Path.Combine(PublicVariables.localAppDirPath, "Flickr2Frame.xml"));
            }
            catch (System.Threading.ThreadAbortException threadAbortException)
            {
                Debug.WriteLine(threadAbortException.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\r\r" +
                    "If this problem persists, please email support@album-sync.example, " +
                    "including as many details as possible.", "WriteToLocalAppXml()",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads image property item 36867, decodes its bytes as ASCII text of the form "YYYY:MM:DD
        /// hh:mm:ss", splits it on colons and spaces into six integers and builds a DateTime. A
        /// missing property or unparseable text gives DateTime.MinValue, which makes that photo
        /// sort as the oldest.
        /// </summary>
        public static DateTime DateTaken(Image getImage)
        {
            try
            {
                // GetPropertyItem throws when the image lacks this property, and the catch below
                // turns that into MinValue.
                string rawDateTaken = System.Text.Encoding.ASCII.GetString(
                    getImage.GetPropertyItem(36867).Value);

                // Splitting on both ':' and ' ' yields the date parts in elements 0 to 2 and the
                // time parts in elements 3 to 5.
                string[] elements = rawDateTaken.Split(new char[] { ':', ' ' });

                int year = int.Parse(elements[0]);
                int month = int.Parse(elements[1]);
                int day = int.Parse(elements[2]);
                int hour = int.Parse(elements[3]);
                int minute = int.Parse(elements[4]);
                int second = int.Parse(elements[5]);

                return new DateTime(year, month, day, hour, minute, second);
            }
            catch
            {
                // The bare catch also covers out-of-range values such as month 0, which the
                // DateTime constructor rejects.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Pairs a downloaded file path with its date taken so CopyPhotosToFrame can sort files by
        /// date. As a struct it is boxed when stored in an ArrayList, so the comparers unbox both
        /// arguments.
        /// </summary>
        private struct F2FPhoto
        {
            public string path;
            public DateTime dateTaken;
            
            /// <summary>
            /// Orders oldest first by comparing x to y.
            /// </summary>
            public class Asc : IComparer
            {
                public int Compare(object x, object y)
                {
                    DateTime a = ((F2FPhoto)x).dateTaken;
                    return a.CompareTo(((F2FPhoto)y).dateTaken);
                }
            }
            
            /// <summary>
            /// Orders newest first by swapping the operands. CopyPhotosToFrame uses this one for
            /// its latest-photos selection.
            /// </summary>
            public class Desc : IComparer
            {
                public int Compare(object x, object y)
                {
                    // Comparing y to x reverses the natural order, so a later date sorts earlier
                    // and MinValue sorts last.
                    DateTime a = ((F2FPhoto)y).dateTaken;
                    return a.CompareTo(((F2FPhoto)x).dateTaken);
                }
            }
        }
    }
}
