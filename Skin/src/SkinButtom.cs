/*
 * Shows one of three stored images as the control's stretched background, chosen by mouse state.
 * The normal image appears when set, entering shows the focus image, pressing shows the down
 * image, and releasing or leaving restores the normal image. The mouse handlers are attached in
 * InitializeComponent, so the constructor must call it before the swaps work.
 */
using System;
using System.Windows.Forms;

namespace Skin
{
    public class SkinButtom : UserControl
    {
        public SkinButtom()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Attaches the four mouse handlers that drive every image swap.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SkinButtom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Name = "SkinButtom";
            this.Size = new System.Drawing.Size(78, 32);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SkinButtom_MouseDown);
            this.MouseEnter += new System.EventHandler(this.SkinButtom_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.SkinButtom_MouseLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SkinButtom_MouseUp);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;

        #region Skin Patch Code
        /// <summary>
        /// Only BackgroundImage changes on each event; a null image leaves just the transparent
        /// back color.
        /// </summary>
        private System.Drawing.Image _NormalImage = null;
        private System.Drawing.Image _FocusImage = null;
        private System.Drawing.Image _DownImage = null;

        [System.ComponentModel.Description("设置按钮正常状态下的图片")]
        [System.ComponentModel.Category("Skin")]
        public System.Drawing.Image SkinNormalImage
        {
            get { return _NormalImage; }
            set
            {
                _NormalImage = value;
                // Setting the normal image also shows it at once, so it defines the resting look.
                this.BackgroundImage = _NormalImage;
            }
        }

        [System.ComponentModel.Description("设置按钮获得焦点状态下的图片")]
        [System.ComponentModel.Category("Skin")]
        public System.Drawing.Image SkinFocusImage
        {
            get { return _FocusImage; }
            // Stored only; it first appears on the next MouseEnter.
            set { _FocusImage = value; }
        }

        [System.ComponentModel.Description("设置按钮按下状态下的图片")]
        [System.ComponentModel.Category("Skin")]
        public System.Drawing.Image SkinDownImage
        {
            get { return _DownImage; }
            set { _DownImage = value; }
        }

        private void SkinButtom_MouseDown(object sender, MouseEventArgs e)
        {
            this.BackgroundImage = _DownImage;
        }

        private void SkinButtom_MouseEnter(object sender, EventArgs e)
        {
            this.BackgroundImage = _FocusImage;
        }

        private void SkinButtom_MouseLeave(object sender, EventArgs e)
        {
            this.BackgroundImage = _NormalImage;
        }

        private void SkinButtom_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button returns to the normal image even while the pointer stays over
            // the control, so the focus image returns only after the pointer leaves and enters
            // again.
            this.BackgroundImage = _NormalImage;
        }
        #endregion
    }
}
