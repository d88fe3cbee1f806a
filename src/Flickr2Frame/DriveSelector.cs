/*
 * Lets the user pick a drive letter from a drop-down list filled by a WMI query for logical disks.
 * Loading the form starts a background worker whose DoWork clears the list and adds one "letter
 * [label]" entry per drive, passing each list change to the UI thread through the InvokeRequired
 * helpers. When the worker completes, an empty list shows a warning and cancels the dialog, and a
 * single entry is selected automatically. Selecting an entry enables OK, and clicking OK stores
 * the entry's letter part, which callers read through SelectedDriveLetter.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Management;

namespace Flickr2Frame
{
    public partial class DriveSelector : Form
    {
        /// <summary>
        /// Stays null until OK is clicked, so a cancelled dialog leaves callers with null.
        /// </summary>
        string _SelectedDriveLetter = null;
        public string SelectedDriveLetter
        {
            get { return _SelectedDriveLetter; }
        }

        public DriveSelector()
        {
            InitializeComponent();
            // The worker is created on Load, so the drive query starts only when the form is
            // shown.
            this.Load += new EventHandler(DriveSelector_Load);
            this.drivesComboBox.SelectedValueChanged += new EventHandler(drivesComboBox_SelectedValueChanged);
            this.okButton.Click += new EventHandler(okButton_Click);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Takes the text before the first space, so the entry "E: [FRAME]" yields "E:". This
            // is reached only with a selection, because OK is enabled only while SelectedIndex is
            // not -1.
            _SelectedDriveLetter = drivesComboBox.SelectedItem.ToString().Split(Convert.ToChar(" "))[0];
        }

        private void drivesComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, for instance after the list is
            // cleared.
            if (drivesComboBox.SelectedIndex != -1)
            {
                okButton.Enabled = true;
            }
            else
            {
                okButton.Enabled = false;
            }
        }

        private void DriveSelector_Load(object sender, EventArgs e)
        {
            this.driveQuery = new System.ComponentModel.BackgroundWorker();
            this.driveQuery.DoWork += new System.ComponentModel.DoWorkEventHandler(this.driveQuery_DoWork);
            this.driveQuery.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.driveQuery_RunWorkerCompleted);
            // The query runs off the UI thread, so the dialog stays responsive while WMI answers.
            this.driveQuery.RunWorkerAsync();
        }

        /// <summary>
        /// The worker was started from Load on the UI thread, so this handler runs there and the
        /// helpers touch the combo box directly.
        /// </summary>
        private void driveQuery_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (CountComboBoxItems(ref this.drivesComboBox) == 0)
            {
                MessageBox.Show("No removable drives have been detected.\r\rPlease ensure you have powered on the frame, and plugged it into an available USB port.",
                    "No Removable Drives", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            if (CountComboBoxItems(ref this.drivesComboBox) == 1)
            {
                // Selecting the only drive raises SelectedValueChanged, which enables OK at once.
                SelectComboBoxItem(0, ref this.drivesComboBox);
            }
        }

        /// <summary>
        /// Runs on a worker thread, so every combo box access goes through a helper that marshals
        /// to the UI thread.
        /// </summary>
        private void driveQuery_DoWork(object sender, DoWorkEventArgs e)
        {
            ClearComboBoxItems(ref this.drivesComboBox);

            foreach (Drive drive in GetDrives())
            {
                // Each entry starts with the drive letter and then a space, which okButton_Click
                // relies on when it splits the text.
                AddItemToComboBox(String.Format("{0} [{1}]", drive.letter, drive.label), ref this.drivesComboBox );
            }
        }
        private delegate void AddItemToComboBoxDelegate(string item, ref ComboBox combobox);
        private void AddItemToComboBox(string item, ref ComboBox combobox)
        {
            // Invoke blocks the worker until the delegate has run on the UI thread, where the
            // repeated call takes the else branch.
            if (this.InvokeRequired)
            {
                AddItemToComboBoxDelegate method = new AddItemToComboBoxDelegate(AddItemToComboBox);
                this.Invoke(method, new object[] {item, combobox});
            }
            else
            {
                combobox.Items.Add(item);
            }
        }

        private delegate void ClearComboBoxItemsDelegate(ref ComboBox combobox);
        private void ClearComboBoxItems(ref ComboBox combobox)
        {
            if (this.InvokeRequired)
            {
                ClearComboBoxItemsDelegate method = new ClearComboBoxItemsDelegate(ClearComboBoxItems);
                this.Invoke(method, new object[] { combobox });
            }
            else
            {
                combobox.Items.Clear();
            }
        }

        private delegate int CountComboBoxItemsDelegate(ref ComboBox combobox);
        private int CountComboBoxItems(ref ComboBox combobox)
        {
            if (this.InvokeRequired)
            {
                CountComboBoxItemsDelegate method = new CountComboBoxItemsDelegate(CountComboBoxItems);
                // Invoke returns object, so the count is converted back to int.
                return Convert.ToInt32(this.Invoke(method, new object[] { combobox }));
            }
            else
            {
                return combobox.Items.Count;
            }
        }

        private delegate void SelectComboBoxItemDelegate(int index, ref ComboBox combobox);
        private void SelectComboBoxItem(int index, ref ComboBox combobox)
        {
            if (this.InvokeRequired)
            {
                SelectComboBoxItemDelegate method = new SelectComboBoxItemDelegate(SelectComboBoxItem);
                this.Invoke(method, new object[] { index, combobox });
            }
            else
            {
                // An index of -1 clears the selection. Any other index is applied only when the
                // list has items.
                if (index == -1 || combobox.Items.Count > 0)
                {
                    combobox.SelectedIndex = index;
                }
            }
        }

        private struct Drive { public string letter; public string label; };
        private Drive[] GetDrives()
        {
            ArrayList drives = new ArrayList();
            // DriveType 2 is a removable disk and 3 is a local disk. The "." path queries the
            // local machine.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("\\\\.\\root\\CIMV2", "SELECT DeviceID, VolumeName, Description FROM Win32_LogicalDisk WHERE DriveType='2' OR DriveType='3'");
            ManagementObjectCollection col = searcher.Get();

            if (col.Count > 0)
            {
                foreach (ManagementObject mo in col)
                {
                    Drive d = new Drive();
                    d.letter = mo.Properties["DeviceID"].Value.ToString();

                    // A drive without a volume label has a null VolumeName, so its Description is
                    // shown instead.
                    if (mo.Properties["VolumeName"].Value != null)
                    {
                        d.label = mo.Properties["VolumeName"].Value.ToString();
                    }
                    else
                    {
                        d.label = mo.Properties["Description"].Value.ToString();
                    }
                    drives.Add(d);
                }
            }

            // Copies the boxed Drive values into a typed array. The array is empty when no drive
            // matched.
            return drives.ToArray(typeof(Drive))as Drive[];
        }
    }
}
