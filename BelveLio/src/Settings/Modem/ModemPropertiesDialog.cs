/*
 * Dialog for adding a modem, built on PropertiesDialog: the constructor titles it and wires the
 * inherited Save and Cancel menu items, each of which closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using BelveLio.Settings;

namespace BelveLio.Settings.Modem
{
   public class ModemPropertiesDialog : PropertiesDialog
   {
      private ComboBox _comPort = new ComboBox();
      private TextBox _serialNum = new TextBox();

      private System.ComponentModel.IContainer components;

      /// <summary>
      /// Designer components are released only on an explicit dispose, then PropertiesDialog
      /// disposes the rest.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      public ModemPropertiesDialog(TreeNode parentNode)
      {
         Text = "Add Modem";
         menuCancel.Click += new EventHandler(menuCancel_Click);
         menuSaveSettings.Click += new EventHandler(menuSave_Click);
      }
      #region Windows Form Designer generated code

      private void InitializeComponent()
      {
         this.SuspendLayout();
         // 
         // ModemPropertiesDialog
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.ClientSize = new System.Drawing.Size(240, 294);
         this.ControlBox = false;
         this.Name = "ProjectPropertiesDialog";
         this.ResumeLayout(false);

      }

      #endregion

      private void ModemPropertiesDialog_Activated(object sender, EventArgs e)
      {
         Cursor.Current = Cursors.Default;
      }

      private void menuSave_Click(object sender, EventArgs e)
      {
         this.Close();
      }

      private void menuCancel_Click(object sender, EventArgs e)
      {
         // On a form shown with ShowDialog, a non-None DialogResult alone closes it; setting
         // Cancel lets the caller read that result.
         this.DialogResult = DialogResult.Cancel;
         this.Close();
      }
   }
}
