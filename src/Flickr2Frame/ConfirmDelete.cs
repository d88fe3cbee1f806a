/*
 * Warns before the frame's photos are deleted, putting the directory into the warning's {0} slot;
 * HideFutureWarnings reads back the checkbox.
 */
using System;
using System.Windows.Forms;

namespace Flickr2Frame
{
    public partial class ConfirmDelete : Form
    {
        public bool HideFutureWarnings
        {
            get { return hideWarningsCheckBox.Checked; }
        }

        public ConfirmDelete(string deleteDirectory)
        {
            InitializeComponent();
            this.warningLabel.Text = String.Format(this.warningLabel.Text, deleteDirectory);
        }
    }
}
