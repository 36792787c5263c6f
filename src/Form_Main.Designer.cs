namespace DraveNor
{
    partial class Form_Main
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private CustomerFirmwareUpdater.MyButton buttonCancel;
        private CustomerFirmwareUpdater.MyButton buttonUpdate;
        private System.Windows.Forms.Label labelPrompt2;
        private System.Windows.Forms.Label labelStep1;
        private System.Windows.Forms.Label labelStep2;
        private System.Windows.Forms.Label labelPromptMessage;
        private System.Windows.Forms.Label labelUpdatefw;
        private System.Windows.Forms.Label labelUpdateprogress;
        private System.Windows.Forms.Label label_dgl_curr_ver;
        private System.Windows.Forms.Label label_dgl_tgt_ver;
        private CustomProgressBar.CustomProgressBar progressBarupdate;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.PictureBox pictureBox_Close;
        private System.Windows.Forms.Label label_spk_curr_ver;
        private System.Windows.Forms.Label label_spk_tgt_ver;
        private System.Windows.Forms.Label labelStep3;
        private System.ComponentModel.BackgroundWorker backgroundWorker_update_process;
        private System.Windows.Forms.Timer timer_update_progress;
        private System.ComponentModel.BackgroundWorker backgroundWorker_update_result;
        private System.ComponentModel.BackgroundWorker backgroundWorker_check_connection;

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_Main));
            this.labelPrompt2 = new System.Windows.Forms.Label();
            this.labelStep1 = new System.Windows.Forms.Label();
            this.labelStep2 = new System.Windows.Forms.Label();
            this.labelPromptMessage = new System.Windows.Forms.Label();
            this.labelUpdatefw = new System.Windows.Forms.Label();
            this.labelUpdateprogress = new System.Windows.Forms.Label();
            this.label_dgl_curr_ver = new System.Windows.Forms.Label();
            this.label_dgl_tgt_ver = new System.Windows.Forms.Label();
            this.progressBarupdate = new CustomProgressBar.CustomProgressBar();
            this.labelHeader = new System.Windows.Forms.Label();
            this.pictureBox_Close = new System.Windows.Forms.PictureBox();
            this.label_spk_curr_ver = new System.Windows.Forms.Label();
            this.label_spk_tgt_ver = new System.Windows.Forms.Label();
            this.labelStep3 = new System.Windows.Forms.Label();
            this.backgroundWorker_update_process = new System.ComponentModel.BackgroundWorker();
            this.timer_update_progress = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker_update_result = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_check_connection = new System.ComponentModel.BackgroundWorker();
            this.buttonCancel = new CustomerFirmwareUpdater.MyButton();
            this.buttonUpdate = new CustomerFirmwareUpdater.MyButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).BeginInit();
            this.SuspendLayout();
            // 
            // labelPrompt2
            // 
            this.labelPrompt2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelPrompt2.BackColor = System.Drawing.Color.Transparent;
            this.labelPrompt2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPrompt2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPrompt2.Location = new System.Drawing.Point(78, 386);
            this.labelPrompt2.Name = "labelPrompt2";
            this.labelPrompt2.Size = new System.Drawing.Size(568, 23);
            this.labelPrompt2.TabIndex = 71;
            this.labelPrompt2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPrompt2.Visible = false;
            // 
            // labelStep1
            // 
            this.labelStep1.BackColor = System.Drawing.Color.Transparent;
            this.labelStep1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStep1.ForeColor = System.Drawing.Color.Transparent;
            this.labelStep1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelStep1.Location = new System.Drawing.Point(300, 88);
            this.labelStep1.Name = "labelStep1";
            this.labelStep1.Size = new System.Drawing.Size(348, 88);
            this.labelStep1.TabIndex = 70;
            this.labelStep1.Text = "Power on your device.";
            this.labelStep1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelStep2
            // 
            this.labelStep2.BackColor = System.Drawing.Color.Transparent;
            this.labelStep2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStep2.ForeColor = System.Drawing.Color.Transparent;
            this.labelStep2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelStep2.Location = new System.Drawing.Point(300, 245);
            this.labelStep2.Name = "labelStep2";
            this.labelStep2.Size = new System.Drawing.Size(348, 95);
            this.labelStep2.TabIndex = 69;
            this.labelStep2.Text = "Power on your device.";
            this.labelStep2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelPromptMessage
            // 
            this.labelPromptMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPromptMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelPromptMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPromptMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPromptMessage.Location = new System.Drawing.Point(2, 361);
            this.labelPromptMessage.Name = "labelPromptMessage";
            this.labelPromptMessage.Size = new System.Drawing.Size(716, 23);
            this.labelPromptMessage.TabIndex = 64;
            this.labelPromptMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPromptMessage.Visible = false;
            // 
            // labelUpdatefw
            // 
            this.labelUpdatefw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelUpdatefw.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdatefw.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUpdatefw.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdatefw.Location = new System.Drawing.Point(34, 392);
            this.labelUpdatefw.Name = "labelUpdatefw";
            this.labelUpdatefw.Size = new System.Drawing.Size(115, 20);
            this.labelUpdatefw.TabIndex = 68;
            this.labelUpdatefw.Text = "Updating...";
            this.labelUpdatefw.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelUpdatefw.Visible = false;
            // 
            // labelUpdateprogress
            // 
            this.labelUpdateprogress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelUpdateprogress.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdateprogress.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUpdateprogress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdateprogress.Location = new System.Drawing.Point(617, 393);
            this.labelUpdateprogress.Name = "labelUpdateprogress";
            this.labelUpdateprogress.Size = new System.Drawing.Size(69, 18);
            this.labelUpdateprogress.TabIndex = 67;
            this.labelUpdateprogress.Text = "0%";
            this.labelUpdateprogress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelUpdateprogress.Visible = false;
            // 
            // label_dgl_curr_ver
            // 
            this.label_dgl_curr_ver.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_dgl_curr_ver.BackColor = System.Drawing.Color.Transparent;
            this.label_dgl_curr_ver.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_dgl_curr_ver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_dgl_curr_ver.Location = new System.Drawing.Point(37, 465);
            this.label_dgl_curr_ver.Name = "label_dgl_curr_ver";
            this.label_dgl_curr_ver.Size = new System.Drawing.Size(299, 30);
            this.label_dgl_curr_ver.TabIndex = 65;
            this.label_dgl_curr_ver.Text = "Current Version:";
            this.label_dgl_curr_ver.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_dgl_tgt_ver
            // 
            this.label_dgl_tgt_ver.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_dgl_tgt_ver.BackColor = System.Drawing.Color.Transparent;
            this.label_dgl_tgt_ver.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_dgl_tgt_ver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_dgl_tgt_ver.Location = new System.Drawing.Point(37, 500);
            this.label_dgl_tgt_ver.Name = "label_dgl_tgt_ver";
            this.label_dgl_tgt_ver.Size = new System.Drawing.Size(299, 30);
            this.label_dgl_tgt_ver.TabIndex = 66;
            this.label_dgl_tgt_ver.Text = "Latest Version:";
            this.label_dgl_tgt_ver.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressBarupdate
            // 
            this.progressBarupdate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarupdate.BackColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.IsIndeterminate = false;
            this.progressBarupdate.Location = new System.Drawing.Point(35, 415);
            this.progressBarupdate.Margin = new System.Windows.Forms.Padding(0);
            this.progressBarupdate.Maximum = 100;
            this.progressBarupdate.Minimum = 0;
            this.progressBarupdate.Name = "progressBarupdate";
            this.progressBarupdate.ProgressBarBorderColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.ProgressBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(214)))), ((int)(((byte)(44)))));
            this.progressBarupdate.ProgressFont = new System.Drawing.Font("Arial", 10F);
            this.progressBarupdate.Size = new System.Drawing.Size(651, 15);
            this.progressBarupdate.TabIndex = 72;
            this.progressBarupdate.Value = 0;
            this.progressBarupdate.Visible = false;
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = System.Drawing.Color.Transparent;
            this.labelHeader.Font = new System.Drawing.Font("IxtelinF5", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeader.ForeColor = System.Drawing.Color.LightGray;
            this.labelHeader.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeader.Location = new System.Drawing.Point(16, 6);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(268, 19);
            this.labelHeader.TabIndex = 75;
            this.labelHeader.Text = "IXTELIN TURRET FIRMWARE UPDATER";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.labelHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            // 
            // pictureBox_Close
            // 
            this.pictureBox_Close.BackColor = System.Drawing.Color.Black;
            this.pictureBox_Close.BackgroundImage = global::DraveNor.Properties.Resources.Close;
            this.pictureBox_Close.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox_Close.Location = new System.Drawing.Point(671, 1);
            this.pictureBox_Close.Name = "pictureBox_Close";
            this.pictureBox_Close.Size = new System.Drawing.Size(48, 32);
            this.pictureBox_Close.TabIndex = 76;
            this.pictureBox_Close.TabStop = false;
            this.pictureBox_Close.Click += new System.EventHandler(this.pictureBox_Close_Click);
            this.pictureBox_Close.MouseEnter += new System.EventHandler(this.pictureBox_Close_MouseEnter);
            this.pictureBox_Close.MouseLeave += new System.EventHandler(this.pictureBox_Close_MouseLeave);
            // 
            // label_spk_curr_ver
            // 
            this.label_spk_curr_ver.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label_spk_curr_ver.BackColor = System.Drawing.Color.Transparent;
            this.label_spk_curr_ver.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_spk_curr_ver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_spk_curr_ver.Location = new System.Drawing.Point(346, 465);
            this.label_spk_curr_ver.Name = "label_spk_curr_ver";
            this.label_spk_curr_ver.Size = new System.Drawing.Size(299, 30);
            this.label_spk_curr_ver.TabIndex = 76;
            this.label_spk_curr_ver.Text = "Current Version:";
            this.label_spk_curr_ver.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_spk_tgt_ver
            // 
            this.label_spk_tgt_ver.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label_spk_tgt_ver.BackColor = System.Drawing.Color.Transparent;
            this.label_spk_tgt_ver.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_spk_tgt_ver.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_spk_tgt_ver.Location = new System.Drawing.Point(346, 500);
            this.label_spk_tgt_ver.Name = "label_spk_tgt_ver";
            this.label_spk_tgt_ver.Size = new System.Drawing.Size(299, 30);
            this.label_spk_tgt_ver.TabIndex = 77;
            this.label_spk_tgt_ver.Text = "Latest Version:";
            this.label_spk_tgt_ver.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelStep3
            // 
            this.labelStep3.BackColor = System.Drawing.Color.Transparent;
            this.labelStep3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStep3.ForeColor = System.Drawing.Color.Transparent;
            this.labelStep3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelStep3.Location = new System.Drawing.Point(300, 410);
            this.labelStep3.Name = "labelStep3";
            this.labelStep3.Size = new System.Drawing.Size(348, 95);
            this.labelStep3.TabIndex = 78;
            this.labelStep3.Text = "Power on your device.";
            this.labelStep3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // backgroundWorker_update_process
            // 
            this.backgroundWorker_update_process.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_update_process_DoWork);
            this.backgroundWorker_update_process.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_update_process_RunWorkerCompleted);
            // 
            // timer_update_progress
            // 
            this.timer_update_progress.Tick += new System.EventHandler(this.timer_update_progress_Tick);
            // 
            // backgroundWorker_update_result
            // 
            this.backgroundWorker_update_result.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_update_result_DoWork);
            this.backgroundWorker_update_result.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_update_result_RunWorkerCompleted);
            // 
            // backgroundWorker_check_connection
            // 
            this.backgroundWorker_check_connection.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_check_connection_DoWork);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.buttonCancel.BackgroundImage = global::DraveNor.Properties.Resources.button_cancel_normal;
            this.buttonCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.2F);
            this.buttonCancel.ForeColor = System.Drawing.Color.Black;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(491, 547);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.ShowFocusRect = false;
            this.buttonCancel.Size = new System.Drawing.Size(90, 28);
            this.buttonCancel.TabIndex = 62;
            this.buttonCancel.TabStop = false;
            this.buttonCancel.Text = "CANCEL";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.MouseEnter += new System.EventHandler(this.buttonCancel_MouseEnter);
            this.buttonCancel.MouseLeave += new System.EventHandler(this.buttonCancel_MouseLeave);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.AutoSize = true;
            this.buttonUpdate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.buttonUpdate.BackgroundImage = global::DraveNor.Properties.Resources.button_update_normal;
            this.buttonUpdate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonUpdate.Cursor = System.Windows.Forms.Cursors.Default;
            this.buttonUpdate.EnabledSet = true;
            this.buttonUpdate.FlatAppearance.BorderSize = 0;
            this.buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.2F);
            this.buttonUpdate.ForeColor = System.Drawing.Color.White;
            this.buttonUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonUpdate.Location = new System.Drawing.Point(604, 547);
            this.buttonUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.ShowFocusRect = false;
            this.buttonUpdate.Size = new System.Drawing.Size(90, 28);
            this.buttonUpdate.TabIndex = 63;
            this.buttonUpdate.TabStop = false;
            this.buttonUpdate.Text = "UPDATE";
            this.buttonUpdate.UseVisualStyleBackColor = false;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            this.buttonUpdate.MouseEnter += new System.EventHandler(this.buttonUpdate_MouseEnter);
            this.buttonUpdate.MouseLeave += new System.EventHandler(this.buttonUpdate_MouseLeave);
            // 
            // Form_Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::DraveNor.Properties.Resources.PlugHyperPollingWirelessDongle;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(720, 600);
            this.Controls.Add(this.pictureBox_Close);
            this.Controls.Add(this.labelStep3);
            this.Controls.Add(this.label_spk_curr_ver);
            this.Controls.Add(this.label_spk_tgt_ver);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.label_dgl_curr_ver);
            this.Controls.Add(this.label_dgl_tgt_ver);
            this.Controls.Add(this.progressBarupdate);
            this.Controls.Add(this.labelPrompt2);
            this.Controls.Add(this.labelStep1);
            this.Controls.Add(this.labelStep2);
            this.Controls.Add(this.labelPromptMessage);
            this.Controls.Add(this.labelUpdatefw);
            this.Controls.Add(this.labelUpdateprogress);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonUpdate);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Main_FormClosing);
            this.Load += new System.EventHandler(this.Form_Main_Load);
            this.Shown += new System.EventHandler(this.Form_Main_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
