namespace Host_Sample {
    partial class FrmMain {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnS1F1 = new System.Windows.Forms.Button();
            this.btnS2F1 = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnAutoSend = new System.Windows.Forms.Button();
            this.txtInterval = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtLog
            // 
            this.txtLog.Location = new System.Drawing.Point(0, 0);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(533, 474);
            this.txtLog.TabIndex = 0;
            this.txtLog.WordWrap = false;
            // 
            // btnS1F1
            // 
            this.btnS1F1.Location = new System.Drawing.Point(537, 4);
            this.btnS1F1.Name = "btnS1F1";
            this.btnS1F1.Size = new System.Drawing.Size(122, 32);
            this.btnS1F1.TabIndex = 1;
            this.btnS1F1.Text = "S1F1";
            this.btnS1F1.UseVisualStyleBackColor = true;
            // 
            // btnS2F1
            // 
            this.btnS2F1.Location = new System.Drawing.Point(537, 53);
            this.btnS2F1.Name = "btnS2F1";
            this.btnS2F1.Size = new System.Drawing.Size(122, 32);
            this.btnS2F1.TabIndex = 2;
            this.btnS2F1.Text = "S2F1";
            this.btnS2F1.UseVisualStyleBackColor = true;
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(537, 439);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(122, 32);
            this.btnExit.TabIndex = 3;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            // 
            // btnAutoSend
            // 
            this.btnAutoSend.Location = new System.Drawing.Point(537, 187);
            this.btnAutoSend.Name = "btnAutoSend";
            this.btnAutoSend.Size = new System.Drawing.Size(122, 32);
            this.btnAutoSend.TabIndex = 4;
            this.btnAutoSend.Text = "Start";
            this.btnAutoSend.UseVisualStyleBackColor = true;
            // 
            // txtInterval
            // 
            this.txtInterval.Location = new System.Drawing.Point(543, 162);
            this.txtInterval.Name = "txtInterval";
            this.txtInterval.Size = new System.Drawing.Size(65, 21);
            this.txtInterval.TabIndex = 5;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(663, 474);
            this.Controls.Add(this.txtInterval);
            this.Controls.Add(this.btnAutoSend);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnS2F1);
            this.Controls.Add(this.btnS1F1);
            this.Controls.Add(this.txtLog);
            this.Name = "FrmMain";
            this.Text = "FrmMain";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Button btnS1F1;
        private System.Windows.Forms.Button btnS2F1;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnAutoSend;
        private System.Windows.Forms.TextBox txtInterval;
    }
}
