namespace Skin.SkinFrom
{
    partial class SkinFrom
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CloseBut = new SkinButtom();
            this.RestBut = new SkinButtom();
            this.MaxBut = new SkinButtom();
            this.MiniBut = new SkinButtom();
            this.SuspendLayout();
            // 
            // CloseBut
            // 
            this.CloseBut.BackColor = System.Drawing.Color.Transparent;
            this.CloseBut.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CloseBut.Location = new System.Drawing.Point(0, -20000);
            this.CloseBut.Name = "CloseBut";
            this.CloseBut.Size = new System.Drawing.Size(26, 19);
            this.CloseBut.SkinDownImage = null;
            this.CloseBut.SkinFocusImage = null;
            this.CloseBut.SkinNormalImage = null;
            this.CloseBut.TabIndex = 3;
            this.CloseBut.Click += new System.EventHandler(this.CloseBut_Click);
            // 
            // RestBut
            // 
            this.RestBut.BackColor = System.Drawing.Color.Transparent;
            this.RestBut.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.RestBut.Location = new System.Drawing.Point(0, -20000);
            this.RestBut.Name = "RestBut";
            this.RestBut.Size = new System.Drawing.Size(26, 19);
            this.RestBut.SkinDownImage = null;
            this.RestBut.SkinFocusImage = null;
            this.RestBut.SkinNormalImage = null;
            this.RestBut.TabIndex = 2;
            this.RestBut.Click += new System.EventHandler(this.RestBut_Click);
            // 
            // MaxBut
            // 
            this.MaxBut.BackColor = System.Drawing.Color.Transparent;
            this.MaxBut.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.MaxBut.Location = new System.Drawing.Point(0, -20000);
            this.MaxBut.Name = "MaxBut";
            this.MaxBut.Size = new System.Drawing.Size(26, 19);
            this.MaxBut.SkinDownImage = null;
            this.MaxBut.SkinFocusImage = null;
            this.MaxBut.SkinNormalImage = null;
            this.MaxBut.TabIndex = 1;
            this.MaxBut.Click += new System.EventHandler(this.MaxBut_Click);
            // 
            // MiniBut
            // 
            this.MiniBut.BackColor = System.Drawing.Color.Transparent;
            this.MiniBut.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.MiniBut.Location = new System.Drawing.Point(0, -20000);
            this.MiniBut.Name = "MiniBut";
            this.MiniBut.Size = new System.Drawing.Size(26, 19);
            this.MiniBut.SkinDownImage = null;
            this.MiniBut.SkinFocusImage = null;
            this.MiniBut.SkinNormalImage = null;
            this.MiniBut.TabIndex = 0;
            this.MiniBut.Click += new System.EventHandler(this.MiniBut_Click);
            // 
            // SkinFrom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(378, 236);
            this.Controls.Add(this.CloseBut);
            this.Controls.Add(this.RestBut);
            this.Controls.Add(this.MaxBut);
            this.Controls.Add(this.MiniBut);
            this.Name = "SkinFrom";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SkinFrom";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SkinFrom_Paint);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// 最小化按钮
        /// </summary>
        private SkinButtom MiniBut;
        /// <summary>
        /// 最大化按钮
        /// </summary>
        private SkinButtom MaxBut;
        /// <summary>
        /// 还原按钮
        /// </summary>
        private SkinButtom RestBut;
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private SkinButtom CloseBut;
    }
}
