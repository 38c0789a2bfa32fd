/*
 * Defines an empty 292 by 266 window titled "frm". InitializeComponent sets its size, font-based
 * scaling and a Load handler that does nothing, all inside a suspended layout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HSystem
{
    public class HelpSystemForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public HelpSystemForm()
        {
            InitializeComponent();
        }

        private void HelpSystemForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Disposes the designer container only when one was created.
        /// </summary>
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "HelpSystemForm";
            this.Text = "frm";
            this.Load += new System.EventHandler(this.HelpSystemForm_Load);
            this.ResumeLayout(false);
        }
    }
}
