namespace BelveLio.Dialogs
{
    partial class ExtendedFormattingDlg
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuItem menuCancel;
        private System.Windows.Forms.MenuItem menuSave;
        private GroupingPanel dateTimeFormatGroup;
        private GroupingPanel reportContentGroup;
        private GroupingPanel arrayContentGroup;

        //---------------------------------------------------------------------
        // Designer layout
        //---------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.reportContentGroup = new GroupingPanel();
            this.dateTimeFormatGroup = new GroupingPanel();
            this.arrayContentGroup = new GroupingPanel();
            this.SuspendLayout();
            //
            // mainMenu1
            //
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            this.mainMenu1.MenuItems.Add(this.menuSave);
            //
            // menuCancel
            //
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            //
            // menuSave
            //
            this.menuSave.Text = "Save";
            this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
            //
            // reportContentGroup
            //
            this.reportContentGroup.Border = true;
            this.reportContentGroup.Location = new System.Drawing.Point(13, 167);
            this.reportContentGroup.Name = "reportContentGroup";
            this.reportContentGroup.Size = new System.Drawing.Size(213, 50);
            //
            // dateTimeFormatGroup
            //
            this.dateTimeFormatGroup.Location = new System.Drawing.Point(13, 14);
            this.dateTimeFormatGroup.Name = "dateTimeFormatGroup";
            this.dateTimeFormatGroup.Size = new System.Drawing.Size(213, 53);
            //
            // arrayContentGroup
            //
            this.arrayContentGroup.Location = new System.Drawing.Point(13, 94);
            this.arrayContentGroup.Name = "arrayContentGroup";
            this.arrayContentGroup.Size = new System.Drawing.Size(213, 47);
            //
            // ExtendedFormattingDlg
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.arrayContentGroup);
            this.Controls.Add(this.reportContentGroup);
            this.Controls.Add(this.dateTimeFormatGroup);
            this.Name = "ExtendedFormattingDlg";
            this.Text = "ExtendedFormattingDlg";
            this.ResumeLayout(false);
        }   // end of InitializeComponent
    }
}
