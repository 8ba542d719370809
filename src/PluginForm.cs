/*
 * A borderless, always-on-top dialog whose DarkRed background is also its transparency key, so
 * only the 400x150 picture, a centred message box, optional YES/NO/OK buttons and a two-character
 * entry box show. Each button carries a DialogResult, so ShowDialog returns Yes, No or OK when it
 * is clicked, and the picture doubles as a drag handle for moving the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Plugins
{
    /// <summary>
    /// Summary description for PluginForm.
    /// </summary>
    public class PluginForm : System.Windows.Forms.Form
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Negated press point inside the picture, set on MouseDown and added to the screen cursor
        /// position on every left-button MouseMove.
        /// </summary>
        public Point mouseLocation;
        private PictureBox pictureBoxGui;
        private Button btnYES;
        private Button btnNO;
        private Button btnOK;
        private TextBox textBoxStatus;
        private TextBox textBoxDro;
        #region Constructor

        /// <summary>
        /// Each flag sets one control's visibility; gui_number 1 picks one background image and any
        /// other value picks the second.
        /// </summary>
        public PluginForm(bool yes, bool no, bool ok, bool text_box, string mytext, int gui_number)
        {
            //
            // Required for MS Windows Form Designer support
            //

            InitializeComponent();
            if (gui_number == 1)
            {

                pictureBoxGui.Image = Properties.Resources.MessageBox;
            }
            else
            {
              pictureBoxGui.Image = Properties.Resources.MessageBox1;
            }
            btnYES.Visible = yes;
            btnNO.Visible = no;
            btnOK.Visible = ok;
          
            textBoxDro.Visible = text_box;
            // The leading line break starts the message on the second line of the multiline box.
            textBoxStatus.AppendText(" \r\n");
            textBoxStatus.AppendText(mytext);
        }
      
        /// <summary>
        /// Whatever was typed into the entry box, at most two characters since its MaxLength is 2.
        /// </summary>
        public string dro
        {
            get
            {
                return textBoxDro.Text;
            }
          
        }
        #endregion



        private void pictureBoxGui_MouseDown(object sender, MouseEventArgs e)
        {



            // A press at (30, 20) inside the picture stores (-30, -20).
            mouseLocation = new Point(-e.X, -e.Y);

        }

        private void pictureBoxGui_MouseMove(object sender, MouseEventArgs e)
        {

            if (e.Button == MouseButtons.Left)
            {
                Point mousePos = Control.MousePosition;
                // Continuing the example, a cursor at screen (530, 420) moves the form to (500,
                // 400), keeping the grabbed point under the cursor; the picture sits at the origin
                // of a borderless form, so picture and form offsets match.
                mousePos.Offset(mouseLocation.X, mouseLocation.Y);
                Location = mousePos;
            }

        }

        private void PluginForm_Load(object sender, EventArgs e)
        {
            // Focus goes to the entry box only when it is shown, so the user can type at once.
            if (textBoxDro.Visible)
            {
                textBoxDro.Focus();
                textBoxDro.Select();
            }


        }



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.pictureBoxGui = new System.Windows.Forms.PictureBox();
            this.btnYES = new System.Windows.Forms.Button();
            this.btnNO = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.textBoxDro = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGui)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxGui
            // 
            this.pictureBoxGui.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxGui.Name = "pictureBoxGui";
            this.pictureBoxGui.Size = new System.Drawing.Size(400, 150);
            this.pictureBoxGui.TabIndex = 0;
            this.pictureBoxGui.TabStop = false;
            this.pictureBoxGui.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxGui_MouseDown);
            this.pictureBoxGui.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxGui_MouseMove);
            // 
            // btnYES
            // 
            this.btnYES.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(164)))), ((int)(((byte)(211)))), ((int)(((byte)(118)))));
            this.btnYES.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnYES.FlatAppearance.BorderSize = 0;
            this.btnYES.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnYES.Font = new System.Drawing.Font("Aero Matics", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnYES.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(52)))), ((int)(((byte)(63)))));
            this.btnYES.Location = new System.Drawing.Point(236, 112);
            this.btnYES.Name = "btnYES";
            this.btnYES.Size = new System.Drawing.Size(70, 22);
            this.btnYES.TabIndex = 1;
            this.btnYES.Text = "YES";
            this.btnYES.UseVisualStyleBackColor = false;
            this.btnYES.Visible = false;
            // 
            // btnNO
            // 
            this.btnNO.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(164)))), ((int)(((byte)(211)))), ((int)(((byte)(118)))));
            this.btnNO.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnNO.FlatAppearance.BorderSize = 0;
            this.btnNO.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNO.Font = new System.Drawing.Font("Aero Matics", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNO.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(52)))), ((int)(((byte)(63)))));
            this.btnNO.Location = new System.Drawing.Point(315, 112);
            this.btnNO.Name = "btnNO";
            this.btnNO.Size = new System.Drawing.Size(70, 22);
            this.btnNO.TabIndex = 2;
            this.btnNO.Text = "NO";
            this.btnNO.UseVisualStyleBackColor = false;
            this.btnNO.Visible = false;
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(164)))), ((int)(((byte)(211)))), ((int)(((byte)(118)))));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatAppearance.BorderSize = 0;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Font = new System.Drawing.Font("Aero Matics", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOK.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(52)))), ((int)(((byte)(63)))));
            this.btnOK.Location = new System.Drawing.Point(315, 112);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(70, 22);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(52)))), ((int)(((byte)(63)))));
            this.textBoxStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxStatus.Font = new System.Drawing.Font("Aero Matics", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxStatus.ForeColor = System.Drawing.Color.LightGray;
            this.textBoxStatus.Location = new System.Drawing.Point(83, 39);
            this.textBoxStatus.Multiline = true;
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.Size = new System.Drawing.Size(302, 54);
            this.textBoxStatus.TabIndex = 4;
            this.textBoxStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBoxDro
            // 
            this.textBoxDro.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(164)))), ((int)(((byte)(211)))), ((int)(((byte)(118)))));
            this.textBoxDro.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDro.Font = new System.Drawing.Font("Aero Matics", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxDro.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(52)))), ((int)(((byte)(63)))));
            this.textBoxDro.Location = new System.Drawing.Point(19, 114);
            this.textBoxDro.MaxLength = 2;
            this.textBoxDro.Name = "textBoxDro";
            this.textBoxDro.Size = new System.Drawing.Size(54, 18);
            this.textBoxDro.TabIndex = 5;
            this.textBoxDro.TabStop = false;
            this.textBoxDro.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // PluginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DarkRed;
            this.ClientSize = new System.Drawing.Size(400, 150);
            this.Controls.Add(this.textBoxDro);
            this.Controls.Add(this.textBoxStatus);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnNO);
            this.Controls.Add(this.btnYES);
            this.Controls.Add(this.pictureBoxGui);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PluginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PluginForm";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.DarkRed;
            this.Load += new System.EventHandler(this.PluginForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGui)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
