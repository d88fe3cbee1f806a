namespace Flickr2Frame
{
    partial class Flickr2Frame
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Drawing.Size iconSize = new System.Drawing.Size(200, 200);

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.thumbnailPictureBox = new System.Windows.Forms.PictureBox();
            this.actionButton = new System.Windows.Forms.Button();
            this.taskProgressBar = new System.Windows.Forms.ProgressBar();
            this.statusLabel = new System.Windows.Forms.Label();
            this.overallProgressBar = new System.Windows.Forms.ProgressBar();
            this.fileStatusLabel = new System.Windows.Forms.Label();
            this.homeLinkLabel = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.thumbnailPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // thumbnailPictureBox
            // 
            this.thumbnailPictureBox.Location = new System.Drawing.Point(12, 12);
            this.thumbnailPictureBox.Name = "thumbnailPictureBox";
            this.thumbnailPictureBox.Size = new System.Drawing.Size(240, 240);
            this.thumbnailPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.thumbnailPictureBox.TabIndex = 0;
            this.thumbnailPictureBox.TabStop = false;
            // 
            // actionButton
            // 
            this.actionButton.Location = new System.Drawing.Point(69, 267);
            this.actionButton.Name = "actionButton";
            this.actionButton.Size = new System.Drawing.Size(126, 23);
            this.actionButton.TabIndex = 1;
            this.actionButton.UseVisualStyleBackColor = true;
            // 
            // taskProgressBar
            // 
            this.taskProgressBar.Location = new System.Drawing.Point(14, 364);
            this.taskProgressBar.Name = "taskProgressBar";
            this.taskProgressBar.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.taskProgressBar.RightToLeftLayout = true;
            this.taskProgressBar.Size = new System.Drawing.Size(237, 17);
            this.taskProgressBar.TabIndex = 3;
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(12, 301);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(239, 36);
            this.statusLabel.TabIndex = 2;
            this.statusLabel.Text = "statusLabel";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // overallProgressBar
            // 
            this.overallProgressBar.Location = new System.Drawing.Point(14, 387);
            this.overallProgressBar.Name = "overallProgressBar";
            this.overallProgressBar.Size = new System.Drawing.Size(237, 17);
            this.overallProgressBar.TabIndex = 4;
            // 
            // fileStatusLabel
            // 
            this.fileStatusLabel.Location = new System.Drawing.Point(14, 337);
            this.fileStatusLabel.Name = "fileStatusLabel";
            this.fileStatusLabel.Size = new System.Drawing.Size(239, 24);
            this.fileStatusLabel.TabIndex = 5;
            this.fileStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // homeLinkLabel
            // 
            this.homeLinkLabel.AutoSize = true;
            this.homeLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.homeLinkLabel.Location = new System.Drawing.Point(32, 416);
            this.homeLinkLabel.Name = "homeLinkLabel";
            this.homeLinkLabel.Size = new System.Drawing.Size(200, 16);
            this.homeLinkLabel.TabIndex = 6;
            this.homeLinkLabel.TabStop = true;
            this.homeLinkLabel.Text = "http://album-sync.example/";
            // 
            // Flickr2Frame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(264, 441);
            this.Controls.Add(this.homeLinkLabel);
            this.Controls.Add(this.fileStatusLabel);
            this.Controls.Add(this.overallProgressBar);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.taskProgressBar);
            this.Controls.Add(this.actionButton);
            this.Controls.Add(this.thumbnailPictureBox);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.Name = "Flickr2Frame";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Flickr2Frame";
            ((System.ComponentModel.ISupportInitialize)(this.thumbnailPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox thumbnailPictureBox;
        private System.Windows.Forms.Button actionButton;
        private System.Windows.Forms.ProgressBar taskProgressBar;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.ProgressBar overallProgressBar;
        private System.Windows.Forms.Label fileStatusLabel;
        private System.Windows.Forms.LinkLabel homeLinkLabel;
    }
}
