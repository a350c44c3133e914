namespace CleanStartup
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            button1 = new Button();
            startupItemsCheckList = new CheckedListBox();
            button2 = new Button();
            SuspendLayout();
            // 
            // button1
            // 
            button1.Location = new Point(21, 23);
            button1.Name = "button1";
            button1.Size = new Size(211, 23);
            button1.TabIndex = 0;
            button1.Text = "&Load all auto-start items";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // startupItemsCheckList
            // 
            startupItemsCheckList.FormattingEnabled = true;
            startupItemsCheckList.Location = new Point(21, 68);
            startupItemsCheckList.Name = "startupItemsCheckList";
            startupItemsCheckList.Size = new Size(767, 364);
            startupItemsCheckList.TabIndex = 1;
            // 
            // button2
            // 
            button2.Location = new Point(608, 461);
            button2.Name = "button2";
            button2.Size = new Size(180, 23);
            button2.TabIndex = 2;
            button2.Text = "&Remove selected items";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 507);
            Controls.Add(button2);
            Controls.Add(startupItemsCheckList);
            Controls.Add(button1);
            Font = new Font("Segoe UI", 9F);
            Name = "Form1";
            Text = "Clean start-up items";
            ResizeEnd += Form1_ResizeEnd;
            ResumeLayout(false);
        }

        #endregion

        private Button button1;
        private CheckedListBox startupItemsCheckList;
        private Button button2;
    }
}
