namespace Flickr2Frame
{
    partial class ConfirmDelete
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.warningLabel = new System.Windows.Forms.Label();
            this.hideWarningsCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.canButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // warningLabel
            // 
            this.warningLabel.Location = new System.Drawing.Point(12, 13);
            this.warningLabel.Name = "warningLabel";
            this.warningLabel.Size = new System.Drawing.Size(374, 96);
            this.warningLabel.TabIndex = 0;
            this.warningLabel.Text = "All files and folders in \"{0}\" will now be deleted and replaced with the photos downloaded from Flickr.\r\n\r\nPlease ensure these files have been backed up before you continue.";
            // 
            // hideWarningsCheckBox
            // 
            this.hideWarningsCheckBox.AutoSize = true;
            this.hideWarningsCheckBox.Location = new System.Drawing.Point(12, 116);
            this.hideWarningsCheckBox.Name = "hideWarningsCheckBox";
            this.hideWarningsCheckBox.Size = new System.Drawing.Size(260, 20);
            this.hideWarningsCheckBox.TabIndex = 1;
            this.hideWarningsCheckBox.Text = "Do not show this warning again";
            this.hideWarningsCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(117, 148);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // canButton
            // 
            this.canButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.canButton.Location = new System.Drawing.Point(207, 148);
            this.canButton.Name = "canButton";
            this.canButton.Size = new System.Drawing.Size(75, 23);
            this.canButton.TabIndex = 3;
            this.canButton.Text = "Cancel";
            this.canButton.UseVisualStyleBackColor = true;
            // 
            // ConfirmDelete
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.canButton;
            this.ClientSize = new System.Drawing.Size(398, 184);
            this.Controls.Add(this.canButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.hideWarningsCheckBox);
            this.Controls.Add(this.warningLabel);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmDelete";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Delete Photos On Frame";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label warningLabel;
        private System.Windows.Forms.CheckBox hideWarningsCheckBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button canButton;
    }
}
