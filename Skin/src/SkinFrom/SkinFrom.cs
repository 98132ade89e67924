/*
 * A borderless Windows Forms window that draws its own frame from corner, edge and body bitmaps,
 * paints its icon and title, and places four skin buttons for minimize, maximize, restore and
 * close. Every Skin* setter stores a value and calls Invalidate, which rebuilds the rounded window
 * region in OnInvalidated and leads to a repaint in SkinFrom_Paint. The paint handler stretches
 * edge bitmaps to fit the current size, moves each button to its slot or above the top edge, and
 * sums the title and visible button widths into MaxWidth. WndProc then uses that sum as the
 * minimum drag width, maps mouse positions to caption and resize zones, and keeps the system from
 * sizing or drawing a frame. Until the first paint has run, MaxWidth is 0, so the minimum width
 * set from it is 0.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Skin.SkinFrom
{
    public partial class SkinFrom : Form
    {
        /// <summary>
        /// True only while the base handler processes WM_WINDOWPOSCHANGED; any CreateParams read in
        /// that window sees the flag and drops the frame and system-menu style bits.
        /// </summary>
        private bool _IsFormRes;

        public SkinFrom()
        {
            InitializeComponent();

            // ResizeRedraw is needed because the edge strips and button slots depend on the
            // current size; without it a resize would repaint only the newly exposed part.
            // AllPaintingInWmPaint with OptimizedDoubleBuffer draws the whole skin in one buffered
            // pass.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            
            // Set after InitializeComponent, so it overrides any border style the designer stored;
            // the frame is instead made of the skin bitmaps.
            this.FormBorderStyle = FormBorderStyle.None;
           
        }

        #region 设置图像边框属性
        /// <summary>
        /// 设置窗口边框是否可以拖动从而实现改变窗体大小
        /// </summary>
        private bool _IsFormBorderMove = true;
        /// <summary>
        /// Read only by the WM_NCHITTEST handler, so changing it needs no repaint; when false, the
        /// edge zones act as caption or client area and the window cannot be resized by dragging.
        /// </summary>
        [Category("Skin"), Description("设置窗口边框是否可以拖动从而实现改变窗体大小")]
        public bool SkinIsFormBorderMove
        {
            get { return _IsFormBorderMove; }
            set { _IsFormBorderMove = value; }
        }
        /// <summary>
        /// 窗口头部的高度，
        /// </summary>
        private int _FormTop = 30;
        /// <summary>
        /// In this class it is read only by the hit test: every point whose client Y is at most
        /// this value drags the window like a caption, unless a resize zone claims it first.
        /// </summary>
        [Category("Skin"), Description("设置窗口Top的高度")]
        public int SkinFormTop
        {
            get { return _FormTop; }
            set { _FormTop = value; this.Invalidate(); }
        }
        #region 窗体边框的图片
        /// <summary>
        /// 窗口左上角
        /// </summary>
        private Bitmap _LiftTopImage = null;
        /// <summary>
        /// The top corners anchor the top edge and the left edge: neither edge strip is drawn
        /// unless both of its neighbouring corners are set. Its height also sets how tall the top
        /// strip is drawn.
        /// </summary>
        [Category("Skin"), Description("设置窗口左上角图片")]
        public Bitmap SkinLiftTopImage
        {
            get { return _LiftTopImage; }
            set { _LiftTopImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 窗口右上角
        /// </summary>
        private Bitmap _RightTopImage = null;
        /// <summary>
        /// Drawn at its natural size flush with the right and top edges; it anchors the top and
        /// right edge strips.
        /// </summary>
        [Category("Skin"), Description("设置窗口右上角图片")]
        public Bitmap SkinRightTopImage
        {
            get { return _RightTopImage; }
            set { _RightTopImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 窗口右下角
        /// </summary>
        private Bitmap _RightBottonImage = null;
        /// <summary>
        /// Drawn flush with the right and bottom edges; together with the bottom-left corner it
        /// decides whether the bottom strip is drawn.
        /// </summary>
        [Category("Skin"), Description("设置窗口右下角图片")]
        public Bitmap SkinRightBottonImage
        {
            get { return _RightBottonImage; }
            set { _RightBottonImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 窗口左下角
        /// </summary>
        private Bitmap _LeftBottonImage = null;
        /// <summary>
        /// Drawn flush with the left and bottom edges; its height is subtracted from the form
        /// height when the left strip is sized.
        /// </summary>
        [Category("Skin"), Description("设置窗口左下角图片")]
        public Bitmap SkinLeftBottonImage
        {
            get { return _LeftBottonImage; }
            set { _LeftBottonImage = value; this.Invalidate(); }
        }
        /// <summary>
        /// 窗口Top
        /// </summary>
        private Bitmap _TopImage = null;
        /// <summary>
        /// Paint may replace this field with a widened copy, so after a resize the getter can
        /// return a different, wider bitmap than the one assigned.
        /// </summary>
        [Category("Skin"), Description("设置窗口Top图片")]
        public Bitmap SkinTopImage
        {
            get { return _TopImage; }
            set { _TopImage = value; this.Invalidate(); }
        }
        /// <summary>
        /// Top采用的那部分图片将会在窗体宽度下充分延伸
        /// </summary>
        private Rectangle _TopImageRect = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// The slice of the top image that is repeated to widen it; when its width or height is
        /// zero or less, the last one-pixel column of the image is used instead.
        /// </summary>
        [Category("Skin"), Description("设置窗口Top图片不足区域讲采用图片的那个部分填补")]
        public Rectangle SkinTopImageRect
        {
            get { return _TopImageRect; }
            set { _TopImageRect = value; this.Invalidate(); }
        }

        /// <summary>
        /// 窗口底边
        /// </summary>
        private Bitmap _BottonImage = null;
        /// <summary>
        /// Drawn between the two bottom corners with its own height, its top at the form height
        /// minus that height; like the top image it may be replaced by a widened copy.
        /// </summary>
        [Category("Skin"), Description("设置窗口底边的图片")]
        public Bitmap SkinBottonImage
        {
            get { return _BottonImage; }
            set { _BottonImage = value; this.Invalidate(); }
        }
        /// <summary>
        /// 窗口底边采用的那部分图片将充分延伸
        /// </summary>
        private Rectangle _BottonImageRect = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Slice repeated to widen the bottom image; an empty rectangle falls back to the image's
        /// last column.
        /// </summary>
        [Category("Skin"), Description("设置窗口底边图片不足区域讲采用图片的那个部分填补")]
        public Rectangle SkinBottonImageRect
        {
            get { return _BottonImageRect; }
            set { _BottonImageRect = value; this.Invalidate(); }
        }

        /// <summary>
        /// 窗口左边
        /// </summary>
        private Bitmap _LeftImage = null;
        /// <summary>
        /// Stretched between the two left corners; if shorter than that gap, paint replaces it with
        /// a taller copy built by ImageAddHeight.
        /// </summary>
        [Category("Skin"), Description("设置窗口左边的图片")]
        public Bitmap SkinLeftImage
        {
            get { return _LeftImage; }
            set { _LeftImage = value; this.Invalidate(); }
        }
        /// <summary>
        /// 窗口左边采用的那部分图片将充分延伸
        /// </summary>
        private Rectangle _LeftImageRect = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Slice repeated to lengthen the left image; when its width or height is zero or less, the
        /// last one-pixel row of the image is used.
        /// </summary>
        [Category("Skin"), Description("设置窗口左边图片不足区域讲采用图片的那个部分填补")]
        public Rectangle SkinLeftImageRect
        {
            get { return _LeftImageRect; }
            set { _LeftImageRect = value; this.Invalidate(); }
        }

        /// <summary>
        /// 窗口右边
        /// </summary>
        private Bitmap _RightImage = null;
        /// <summary>
        /// Drawn flush with the right edge between the two right corners and, like the left image,
        /// grown in place when too short.
        /// </summary>
        [Category("Skin"), Description("设置窗口右边的图片")]
        public Bitmap SkinRightImage
        {
            get { return _RightImage; }
            set { _RightImage = value; this.Invalidate(); }
        }
        /// <summary>
        /// 窗口右边采用的那部分图片将充分延伸
        /// </summary>
        private Rectangle _RightImageRect = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Slice repeated to lengthen the right image; an empty rectangle means the image's last
        /// row.
        /// </summary>
        [Category("Skin"), Description("设置窗口右边图片不足区域讲采用图片的那个部分填补")]
        public Rectangle SkinRightImageRect
        {
            get { return _RightImageRect; }
            set { _RightImageRect = value; this.Invalidate(); }
        }

        /// <summary>
        /// 窗口客户区
        /// </summary>
        private Bitmap _BodyImage = null;
        /// <summary>
        /// Drawn only when all four edge images are set; it is scaled to fill the area inside them,
        /// whatever its own size.
        /// </summary>
        [Category("Skin"), Description("设置窗口客户区的图片")]
        public Bitmap SkinBodyImage
        {
            get { return _BodyImage; }
            set { _BodyImage = value; this.Invalidate(); }
        }
        #endregion
        #region 窗口属性设置
        /// <summary>
        /// 设置窗口是否呈现圆角模式
        /// </summary>
        bool _IsFillet = true;
        /// <summary>
        /// Read in OnInvalidated on each invalidation: true gives the window a rounded region,
        /// false removes any region.
        /// </summary>
        [Category("Skin"), Description("设置窗口是否呈现圆角模式")]
        public bool SkinIsFillet
        {
            get { return _IsFillet; }
            set { _IsFillet = value; this.Invalidate(); }
        }
        /// <summary>
        /// 设置窗口圆角大小
        /// </summary>
        private int _FilletSize = 4;
        /// <summary>
        /// Passed as both the width and the height of the ellipse that CreateRoundRectRgn uses for
        /// each corner, so the default 4 gives a 4-by-4 corner curve.
        /// </summary>
        [Category("Skin"), Description("设置窗口圆角的度数大小")]
        public int SkinFilletSize
        {
            get { return _FilletSize; }
            set { _FilletSize = value; this.Invalidate(); }
        }
        /// <summary>
        /// 设置ICON显示的位置
        /// </summary>
        private Rectangle _DrawIcon = new Rectangle(8, 5, 20, 20);
        /// <summary>
        /// Besides placing the icon, its X plus Width starts the title text, and its Y and Height
        /// are the band in which the title is centred vertically.
        /// </summary>
        [Category("Skin"), Description("设置窗口图标绘制的区域")]
        public Rectangle SkinDrawIcon
        {
            get { return _DrawIcon; }
            set { _DrawIcon = value; this.Invalidate(); }
        }
        /// <summary>
        /// 设置Text显示的位置
        /// </summary>
        private Point _FormText = new Point(5, 0);
        /// <summary>
        /// Only X is read: it is the gap between the icon and the title, and it is counted twice in
        /// MaxWidth, once before and once after the text.
        /// </summary>
        [Category("Skin"), Description("设置窗口标题绘制的区域")]
        public Point SkinFormText
        {
            get { return _FormText; }
            set { _FormText = value; this.Invalidate(); }
        }
        #endregion
        #region 最小化按钮
        /// <summary>
        /// 设置最小化按钮正常的状态外观
        /// </summary>
        [Category("Skin"), Description("设置最小化按钮正常状态下的图片")]
        public Image SkinSetMiniButNormalImage
        {
            // Passes straight through to the minimize button, so the value lives on the button and
            // not in this form.
            get { return this.MiniBut.SkinNormalImage; }
            set { this.MiniBut.SkinNormalImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 设置最小化按钮获得焦点的状态外观
        /// </summary>
        [Category("Skin"), Description("设置最小化按钮获得焦点状态下的图片")]
        public Image SkinSetMiniButFocusImage
        {
            get { return this.MiniBut.SkinFocusImage; }
            set { this.MiniBut.SkinFocusImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 设置最小化按钮按下的状态外观
        /// </summary>
        [Category("Skin"), Description("设置最小化按钮按下状态下的图片")]
        public Image SkinSetMiniButDownImage
        {
            get { return this.MiniBut.SkinDownImage; }
            set { this.MiniBut.SkinDownImage = value; this.Invalidate(); }
        }
        /// <summary>
        /// 最小化按钮大小
        /// </summary>
        [Category("Skin"), Description("设置最小化按钮的大小")]
        public Size SkinMiniButSize
        {
            // Changing a button size moves its neighbours too, since each button to the left is
            // placed from the X of the one on its right; the next paint also adds the new width to
            // MaxWidth.
            get
            {
                return this.MiniBut.Size;
            }
            set
            {
                this.MiniBut.Size = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 最小化按钮正常情况下出现的位置
        /// </summary>
        private Point _MiniLocation = new Point(0, 0);
        /// <summary>
        /// X is how far the button sits left of its slot next to the maximize or close button, and
        /// Y+1 is its distance from the top; a hidden button uses the same X but is moved above the
        /// top edge.
        /// </summary>
        [Category("Skin"), Description("设置最小化按钮正常状态下显示在窗体的什么位置")]
        public Point SkinMiniLocation
        {
            get { return this._MiniLocation; }
            set { this._MiniLocation = value; this.Invalidate(); }
        }
        #endregion
        #region 最大化按钮
        /// <summary>
        /// 设置最大化按钮正常的状态外观
        /// </summary>
        [Category("Skin"), Description("设置最大化按钮正常状态下的图片")]
        public Image SkinSetMaxButNormalImage
        {
            get { return this.MaxBut.SkinNormalImage; }
            set { this.MaxBut.SkinNormalImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 设置最大化按钮获得焦点的状态外观
        /// </summary>
        [Category("Skin"), Description("设置最大化按钮获得焦点状态下的图片")]
        public Image SkinSetMaxButFocusImage
        {
            get { return this.MaxBut.SkinFocusImage; }
            set { this.MaxBut.SkinFocusImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 设置最大化按钮按下的状态外观
        /// </summary>
        [Category("Skin"), Description("设置最大化按钮按下状态下的图片")]
        public Image SkinSetMaxButDownImage
        {
            get { return this.MaxBut.SkinDownImage; }
            set { this.MaxBut.SkinDownImage = value; this.Invalidate(); }
        }
        /// <summary>
        /// 最大化按钮大小
        /// </summary>
        [Category("Skin"), Description("设置最大化按钮的大小")]
        public Size SkinMaxButSize
        {
            get
            {
                return this.MaxBut.Size;
            }
            set
            {
                this.MaxBut.Size = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 最大化按钮正常情况下出现的位置
        /// </summary>
        private Point _MaxButLocation = new Point(0, 0);
        /// <summary>
        /// Used only while the window is not maximized; when maximized, the restore button's offset
        /// positions both the restore button and the hidden maximize button.
        /// </summary>
        [Category("Skin"), Description("设置最大化按钮正常状态下显示在窗体的什么位置")]
        public Point SkinMaxButLocation
        {
            get { return this._MaxButLocation; }
            set { this._MaxButLocation = value; this.Invalidate(); }
        }
        #endregion
        #region 还原按钮
        /// <summary>
        /// 设置还原按钮正常的状态外观
        /// </summary>
        [Category("Skin"), Description("设置还原按钮正常状态下的图片")]
        public Image SkinSetRestButNormalImage
        {
            get { return this.RestBut.SkinNormalImage; }
            set { this.RestBut.SkinNormalImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 设置还原按钮获得焦点的状态外观
        /// </summary>
        [Category("Skin"), Description("设置还原按钮获得焦点状态下的图片")]
        public Image SkinSetRestButFocusImage
        {
            get { return this.RestBut.SkinFocusImage; }
            set { this.RestBut.SkinFocusImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 设置还原按钮按下的状态外观
        /// </summary>
        [Category("Skin"), Description("设置还原按钮按下状态下的图片")]
        public Image SkinSetRestButDownImage
        {
            get { return this.RestBut.SkinDownImage; }
            set { this.RestBut.SkinDownImage = value; this.Invalidate(); }
        }
        /// <summary>
        /// 还原按钮大小
        /// </summary>
        [Category("Skin"), Description("设置还原按钮的大小")]
        public Size SkinRestButSize
        {
            get
            {
                return this.RestBut.Size;
            }
            set
            {
                this.RestBut.Size = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 还原按钮正常情况下出现的位置
        /// </summary>
        private Point _RestButLocation = new Point(0, 0);
        /// <summary>
        /// In the maximized state this offset places the visible restore button; otherwise it only
        /// decides the X of the hidden one.
        /// </summary>
        [Category("Skin"), Description("设置还原按钮正常状态下显示在窗体的什么位置")]
        public Point SkinRestButLocation
        {
            get { return this._RestButLocation; }
            set { this._RestButLocation = value; this.Invalidate(); }
        }
        #endregion
        #region 关闭按钮
        /// <summary>
        /// 设置关闭按钮正常的状态外观
        /// </summary>
        [Category("Skin"), Description("设置关闭按钮正常状态下的图片")]
        public Image SkinSetCloseButNormalImage
        {
            get { return this.CloseBut.SkinNormalImage; }
            set { this.CloseBut.SkinNormalImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 设置关闭按钮获得焦点的状态外观
        /// </summary>
        [Category("Skin"), Description("设置关闭按钮获得焦点状态下的图片")]
        public Image SkinSetCloseButFocusImage
        {
            get { return this.CloseBut.SkinFocusImage; }
            set { this.CloseBut.SkinFocusImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 设置关闭按钮按下的状态外观
        /// </summary>
        [Category("Skin"), Description("设置关闭按钮按下状态下的图片")]
        public Image SkinSetCloseButDownImage
        {
            get { return this.CloseBut.SkinDownImage; }
            set { this.CloseBut.SkinDownImage = value; this.Invalidate(); }
        }
        /// <summary>
        /// 关闭按钮大小
        /// </summary>
        [Category("Skin"), Description("设置关闭按钮的大小")]
        public Size SkinCloseButSize
        {
            get
            {
                return this.CloseBut.Size;
            }
            set
            {
                this.CloseBut.Size = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 关闭按钮正常情况下出现的位置
        /// </summary>
        private Point _CloseButLocation = new Point(0, 0);
        /// <summary>
        /// Offsets the close button from the top-right corner: X moves it left and Y+1 moves it
        /// down. Every other button is placed relative to it.
        /// </summary>
        [Category("Skin"), Description("设置关闭按钮正常状态下显示在窗体的什么位置")]
        public Point SkinCloseButLocation
        {
            get { return this._CloseButLocation; }
            set { this._CloseButLocation = value; this.Invalidate(); }
        }
        #endregion
        #endregion

        #region 窗体阻尼改变大小
       

        #region 解决双缓冲闪烁
        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Each handled message either answers itself or is passed to the base handler;
            // messages not listed fall through to default.
            switch (m.Msg)
            {
                // WM_NCHITTEST. The form has no system frame, so this answer alone decides which
                // parts drag, resize or act as client area.
                case 0x84:
                    #region 坐标信息
                    long lparam = m.LParam.ToInt64();
                    // The low word of LParam is the screen X and the high word the screen Y, each a
                    // signed 16-bit value (negative left of or above the primary monitor). They are
                    // converted to client coordinates before any test below.
                    Point point = new Point((short)(lparam & 65535), (short)((lparam >> 16) & 65535));
                    point = PointToClient(point);
                    // HTCLIENT is the fallback: a point in no zone below gets normal client
                    // handling.
                    m.Result = new IntPtr(1);

                    // HTCAPTION for the title band, so dragging there moves the window; the resize
                    // tests below run afterwards and may override it.
                    if (point.Y <= _FormTop)
                    {
                        m.Result = new IntPtr(2);
                    }
                    #region 窗口阻尼
                    // Corners are tested first with a 5 px zone, then edges with 3 px. Example
                    // with a 378 px wide form: a point at (376, 2) has X > 373 and Y < 5, so it
                    // returns 14 (HTTOPRIGHT); a point at (100, 1) misses every corner and returns
                    // 12 (HTTOP), replacing the caption value.
                    if (_IsFormBorderMove)
                    {
                        if (point.X < 5 && point.Y < 5)
                        {
                            m.Result = new IntPtr(13);
                        }
                        else if (point.X > this.Width - 5 && point.Y < 5)
                        {
                            m.Result = new IntPtr(14);
                        }
                        else if (point.X < 5 && point.Y > this.Height - 5)
                        {
                            m.Result = new IntPtr(16);
                        }
                        else if (point.X > this.Width - 5 && point.Y > this.Height - 5)
                        {
                            m.Result = new IntPtr(17);
                        }
                        else if (point.Y < 3)
                        {
                            m.Result = new IntPtr(12);
                        }
                        else if (point.Y > this.Height - 3)
                        {
                            m.Result = new IntPtr(15);
                        }
                        else if (point.X < 3)
                        {
                            m.Result = new IntPtr(10);
                        }
                        else if (point.X > this.Width - 3)
                        {
                            m.Result = new IntPtr(11);
                        }
                    }
                    #endregion
                    break;
                    #endregion
                // WM_NCCALCSIZE and WM_NCPAINT never reach the base handler, so the system neither
                // reserves nor draws a frame around the skin.
                case 0x83:
                case 0x85:
                    break;
                // WM_WINDOWPOSCHANGED. The flag is set only for the base call and cleared at once,
                // so CreateParams strips the frame bits only during that call.
                case 0x47:
                    #region  最大化的时候 去掉 去掉1px的偏差
                    _IsFormRes = true;
                    base.WndProc(ref m);
                    _IsFormRes = false;
                    #endregion
                    break;
                #region 最大化时候不遮挡任务栏
                // WM_GETMINMAXINFO. The maximized size is clamped to the working area of the
                // form's screen, so a maximized window leaves the taskbar visible. MaxPosition is
                // the working area's offset from the screen's top-left corner.
                case 0x24:
                    // The struct layout must match the native MINMAXINFO, because the whole record
                    // is read from and written back to the same pointer.
                    MinAndMaxInfo MinMax = (MinAndMaxInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(m.LParam, typeof(MinAndMaxInfo));
                    Rectangle Rt = Screen.GetWorkingArea(this);
                    MinMax.MaxPosition.X = Rt.X - Screen.FromControl(this).Bounds.X;
                    MinMax.MaxPosition.Y = Rt.Y - Screen.FromControl(this).Bounds.Y;
                    MinMax.MaxTrackSize.Width = Rt.Width;
                    MinMax.MaxTrackSize.Height = Rt.Height;
                    // MaxWidth is the sum built in the last paint, so the user cannot shrink the
                    // window until the title or visible buttons are cut off.
                    MinMax.MinTrackSize.Width = MaxWidth;
                    // The minimum height is the top image height plus the bottom image height;
                    // either counts as 0 when unset.
                    MinMax.MinTrackSize.Height = (_TopImage != null ? _TopImage.Height : 0) + (_BottonImage != null ? _BottonImage.Height : 0);
                    // The message is not passed on, so the values written here are the only limits
                    // the system sees.
                    System.Runtime.InteropServices.Marshal.StructureToPtr(MinMax, m.LParam, false);
                    break;
                #endregion

                // WM_NCACTIVATE. Returning 1 lets the activation change go ahead while skipping
                // the base handler, and Invalidate repaints the skin instead of a default caption.
                case 0x0086:
                    m.Result = new IntPtr(1);
                    this.Invalidate();
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Reading the style from the base and adding bits keeps the system behaviours tied to
        /// WS_THICKFRAME, WS_SYSMENU and WS_MINIMIZEBOX on a window whose frame is never drawn.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;//从基类中获得CreateParams对象的引用，下面修改窗体样式
                // In the designer the base style is returned unchanged.
                if (!DesignMode)
                {

                    // 0x40000 is WS_THICKFRAME; it is set even though drag-resizing is answered by
                    // the hit test.
                    cp.Style |= 0x40000;
                    if (this.ControlBox)
                        cp.Style |= 0x80000;
                    if (this.MinimizeBox)
                        cp.Style |= 0x20000;
                    // 0x10000 is WS_MAXIMIZEBOX; it is cleared only when MaximizeBox is false, so
                    // the maximize style follows that property.
                    if (this.MaximizeBox == false)
                        cp.Style &= ~0x10000;
                    if (_IsFormRes)
                    {
                        // During WM_WINDOWPOSCHANGED both the thick frame and system menu bits are
                        // removed, along with WS_EX_DLGMODALFRAME and WS_EX_WINDOWEDGE (0x101).
                        cp.Style &= ~(0x80000 | 0x40000);
                        cp.ExStyle &= ~0x101;
                    }
                }
                return cp;

            }
        }
        #endregion
        #endregion

        #region 窗体绘制
        /// <summary>
        /// Rebuilt on every paint and read by WM_GETMINMAXINFO as the minimum track width.
        /// </summary>
        int MaxWidth = 0;
        /// <summary>
        /// Mirrors the native MINMAXINFO: five pairs of 32-bit values in this exact order. Point
        /// and Size each hold two ints, so they line up with the native POINT fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MinAndMaxInfo
        {
            public Point Reserved;
            public Size MaxSize;
            public Point MaxPosition;
            public Size MinTrackSize;
            public Size MaxTrackSize;
        }
        /// <summary>
        /// 绘制窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SkinFrom_Paint(object sender, PaintEventArgs e)
        {
            // Reset so each paint sums MaxWidth from scratch instead of adding to the previous
            // total.
            MaxWidth = 0;
            // The window size is used rather than the client size; with no border style the two
            // are equal.
            Size F = this.Size;
            Graphics g = e.Graphics;
            #region 绘制圆角和边框
            // Source and destination are the same rectangle, so the top-left corner is copied
            // unscaled at the origin.
            if (_LiftTopImage!=null)
                DrawFormImage(g, _LiftTopImage, new Rectangle[] { new Rectangle (0,0,_LiftTopImage.Width,_LiftTopImage.Height),new Rectangle (0,0,_LiftTopImage.Width,_LiftTopImage.Height) });
         
            if(_RightTopImage!=null)
                DrawFormImage(g, _RightTopImage, new Rectangle[] { new Rectangle(0, 0, _RightTopImage.Width, _RightTopImage.Height),
                    new Rectangle(F.Width - _RightTopImage.Width, 0, _RightTopImage.Width, _RightTopImage.Height) });

            if (_RightBottonImage != null)
                DrawFormImage(g, _RightBottonImage, new Rectangle[] { new Rectangle(0, 0, _RightBottonImage.Width, _RightBottonImage.Height),
                    new Rectangle(F.Width - _RightBottonImage.Width, F.Height - _RightBottonImage.Height, _RightBottonImage.Width, _RightBottonImage.Height) });

            if (_LeftBottonImage != null)
                DrawFormImage(g, _LeftBottonImage, new Rectangle[] { new Rectangle(0, 0, _LeftBottonImage.Width, _LeftBottonImage.Height),
                    new Rectangle(0, F.Height - _LeftBottonImage.Height, _LeftBottonImage.Width, _LeftBottonImage.Height) });


            // Example: a 378 px form with 5 px wide top corners leaves a gap of 378 - 5 - 5 = 368
            // px; a 100 px top image is first widened to 368, then its first 368 columns fill that
            // gap.
            if (_TopImage != null && _LiftTopImage != null && _RightTopImage != null)
            {
                if (_TopImage.Width < F.Width - _LiftTopImage.Width - _RightTopImage.Width)
                {
                    // The stored top image is replaced by a widened copy, and the property returns
                    // that copy afterwards. It only grows; when the gap later shrinks, only its
                    // left part that fits the gap is drawn.
                    _TopImage = ImageAddWidth(_TopImage, new Size(F.Width - _LiftTopImage.Width - _RightTopImage.Width, _TopImage.Height), _TopImageRect);
                }
                // The source is the bitmap's left part as wide as the gap and the destination is
                // the gap between the two top corners, at the top-left corner's height.
                DrawFormImage(g, _TopImage, new Rectangle[] { new Rectangle(0,0,F.Width - _LiftTopImage.Width - _RightTopImage.Width,_TopImage.Height),
                    new Rectangle(_LiftTopImage.Width, 0, F.Width - _LiftTopImage.Width - _RightTopImage.Width, _LiftTopImage.Height) });

            }

            // The bottom strip is placed using its own height, unlike the top strip, which uses
            // the top-left corner's height.
            if (_BottonImage != null && _LeftBottonImage != null && _RightBottonImage != null)
            {
                if (_BottonImage.Width < F.Width - _LeftBottonImage.Width - _RightBottonImage.Width)
                {
                    _BottonImage = ImageAddWidth(_BottonImage, new Size(F.Width - _LeftBottonImage.Width - _RightBottonImage.Width, _BottonImage.Height), _BottonImageRect);
                }

                DrawFormImage(g, _BottonImage, new Rectangle[] { new Rectangle(0,0,F.Width - _LeftBottonImage.Width - _RightBottonImage.Width,_BottonImage.Height),
                    new Rectangle(_LeftBottonImage.Width, F.Height - _BottonImage.Height, F.Width - _LeftBottonImage.Width - _RightBottonImage.Width, _BottonImage.Height) });


            }

            // The gap is the form height minus the two left corner heights; the strip keeps its
            // own width and is drawn from the top-left corner's bottom edge.
            if (_LeftImage != null && _LiftTopImage != null && _LeftBottonImage != null)
            {
                if (_LeftImage.Height < F.Height - _LiftTopImage.Height - _LeftBottonImage.Height)
                {
                    _LeftImage = ImageAddHeight(_LeftImage, new Size(_LeftImage.Width, F.Height - _LiftTopImage.Height - _LeftBottonImage.Height), _LeftImageRect);
                }
                DrawFormImage(g, _LeftImage, new Rectangle[] { new Rectangle(0, 0, _LeftImage.Width, F.Height - _LiftTopImage.Height - _LeftBottonImage.Height),
                    new Rectangle(0, _LiftTopImage.Height, _LeftImage.Width, F.Height - _LiftTopImage.Height - _LeftBottonImage.Height) });

            }

            // Same scheme as the left strip, mirrored to the right edge by using the right image's
            // width from the form width.
            if (_RightImage != null && _RightTopImage != null && _RightBottonImage != null)
            {
                if (_RightImage.Height < F.Height - _RightTopImage.Height - _RightBottonImage.Height)
                {
                    _RightImage = ImageAddHeight(_RightImage, new Size(_RightImage.Width, F.Height - _RightTopImage.Height - _RightBottonImage.Height), _RightImageRect);
                }
                DrawFormImage(g, _RightImage, new Rectangle[] { new Rectangle(0, 0, _RightImage.Width, F.Height - _RightTopImage.Height - _RightBottonImage.Height),
                    new Rectangle(F.Width - _RightImage.Width, _RightTopImage.Height, _RightImage.Width, F.Height - _RightTopImage.Height - _RightBottonImage.Height) });


            }

            // The body rectangle starts at the left strip's width and top strip's height and fills
            // what the right and bottom strips leave, so the body bitmap is scaled to fit.
            if (_BodyImage != null && _LeftImage != null && _TopImage != null && _RightImage != null && _BottonImage != null)
                DrawFormImage(g, _BodyImage, new Rectangle[] { new Rectangle(0, 0, _BodyImage.Width, _BodyImage.Height),
                    new Rectangle(_LeftImage.Width, _TopImage.Height, F.Width - _LeftImage.Width - _RightImage.Width, F.Height - _TopImage.Height - _BottonImage.Height) });
            #endregion

            #region 绘制图标
            //绘制图标（注意这也只是相对于图标的位置）
            g.DrawIcon(this.Icon, new Rectangle(_DrawIcon.X, _DrawIcon.Y, _DrawIcon.Width, _DrawIcon.Height));
            #endregion

            #region 绘制标题
            //注：因为此部分关系到居中显示，所以不再提供属性选择。
            //标题的宽度开始定义（之所以先定义，是为了方便遭到后面按钮位置的设置工作）
            //为了符合字体设置，特地检测字号是否为粗体
            FontStyle fontstyle = FontStyle.Regular;
            // Only the bold flag is carried over; italic, underline and strikeout in this.Font are
            // dropped from the title.
            if (this.Font.Bold)
            {
                fontstyle = FontStyle.Bold;
            }
            //为了获取图标的中心位置，需要创建字体
            Font drawFont = new Font(this.Font.FontFamily, this.Font.Size, fontstyle);
            //计算绘制区域的大小，目录是为了标题的垂直居中
            Size sWh = TextRenderer.MeasureText(e.Graphics, this.Text, drawFont, new Size(0, 0), TextFormatFlags.NoPadding);
            // Example with the default icon rectangle (8, 5, 20, 20), a text X of 5 and a measured
            // height of 14: the title starts at X = 8 + 20 + 5 = 33 and Y = (20 - 14) / 2 + 5 = 8.
            using (SolidBrush drawBrush = new SolidBrush(this.ForeColor))
                g.DrawString(this.Text, drawFont, drawBrush, new Point(_DrawIcon.X + _DrawIcon.Width + _FormText.X, (_DrawIcon.Height - sWh.Height) / 2 + _DrawIcon.Y));
            // The font is created for each paint, so it is disposed here after drawing.
            drawFont.Dispose();

            // With the defaults and a 50 px wide title this adds 8 + 20 + 5 + 5 + 50 = 88.
            MaxWidth += _DrawIcon.X + _DrawIcon.Width + _FormText.X + _FormText.X+ sWh.Width;

            #endregion

            #region 绘制按钮
            // The close button is always counted, since it is always shown.
            MaxWidth += CloseBut.Width;

            // Example: form width 378, button width 26, zero offset gives X = 378 - 26 - 1 = 351
            // and Y = 1. Every other button is then placed leftwards from this X.
            this.CloseBut.Location = new Point(F.Width - CloseBut.Width - 1 - _CloseButLocation.X, _CloseButLocation.Y + 1);
            if (this.MaximizeBox)
            {
                if (this.WindowState != FormWindowState.Maximized)
                {

                    // The restore button goes above the top edge (Y = -1 - 19 - 20 = -40 for a 19
                    // px button at zero offset), which hides it without changing Visible.
                    MaxBut.Location = new Point(CloseBut.Location.X - MaxBut.Width - 1 - _MaxButLocation.X, _MaxButLocation.Y + 1);
                    RestBut.Location = new Point(CloseBut.Location.X - RestBut.Width - 1 - _RestButLocation.X, _RestButLocation.Y -1 - RestBut.Height-20);

                    MaxWidth += MaxBut.Width;
                }
                else
                {
                    // When maximized the roles swap: maximize is hidden above the edge and restore
                    // takes the visible slot. Both X values use the restore offset, so with equal
                    // widths they share one slot.
                    MaxBut.Location = new Point(CloseBut.Location.X - MaxBut.Width - 1 -_RestButLocation.X, _RestButLocation.Y -1 - MaxBut.Height-20);
                    RestBut.Location = new Point(CloseBut.Location.X - RestBut.Width - 1 - _RestButLocation.X, _RestButLocation.Y  + 1);
                    MaxWidth +=RestBut.Width;
                }
            }
            else
            {
                // Without a maximize box both buttons are hidden, but MaxBut still gets an X,
                // which the minimize button below may use.
                MaxBut.Location = new Point(CloseBut.Location.X - MaxBut.Width - 1 - _RestButLocation.X, _RestButLocation.Y - 1 - MaxBut.Height - 20);
                RestBut.Location = new Point(CloseBut.Location.X - RestBut.Width - 1 - _RestButLocation.X, _RestButLocation.Y - 1 - RestBut.Height - 20);
            }

            // The minimize button is counted only when MinimizeBox is true; otherwise it is placed
            // above the edge.
            if (this.MinimizeBox)
            {
                MaxWidth += MiniBut.Width;
                if (!this.MaximizeBox )
                {
                    MiniBut.Location = new Point(CloseBut.Location.X - MiniBut.Width - 1 - _MiniLocation.X, _MiniLocation.Y  + 1);
                }
                else
                {
                    // Placed left of MaxBut's X, which holds a slot even while MaxBut is hidden,
                    // so the minimize button stays in the same place in both window states.
                    MiniBut.Location = new Point(MaxBut.Location.X - MiniBut.Width - 1 - _MiniLocation.X, _MiniLocation.Y + 1);
                }
            }
            else
            {
                if (!this.MaximizeBox )
                {
                    MiniBut.Location = new Point(CloseBut.Location.X - MiniBut.Width - 1 - _MiniLocation.X, _MiniLocation.Y -1 -MiniBut.Height-20);
                }
                else
                {
                    MiniBut.Location = new Point(MaxBut.Location.X - MiniBut.Width - 1 - _MiniLocation.X, _MiniLocation.Y - 1- MiniBut.Height-20);
                }
            }
            #endregion


        }
        #endregion

        #region 绘制按钮事件
        /// <summary>
        /// 最小化窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MiniBut_Click(object sender, EventArgs e)
        {
            // The skin buttons only change WindowState or close; WM_GETMINMAXINFO sets the
            // maximized bounds.
            this.WindowState = FormWindowState.Minimized;
        }

        private void MaxBut_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Maximized;
        }

        private void RestBut_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Normal;
        }
        private void CloseBut_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        #endregion

        #region 绘制固定平铺的图像

        #region 绘制窗体边框
        /// <summary>
        /// r[0] is the source rectangle in the bitmap and r[1] is the destination on the form, in
        /// pixels; when their sizes differ the slice is scaled to fit.
        /// </summary>
        public void DrawFormImage(Graphics g, Bitmap img, Rectangle[] r)
        {
            g.DrawImage(img, r[1], r[0], GraphicsUnit.Pixel);
        }
        #endregion

        #region 扩充图像(采用Bitmap函数)
        /// <summary>
        /// Builds a bitmap of size S that holds the original image on the left, followed by copies
        /// of one slice repeated up to the right edge.
        /// </summary>
        private Bitmap ImageAddWidth(Bitmap Image, Size S,Rectangle Rect)
        {
            // An empty slice falls back to the last one-pixel column of the image at full height.
            if (Rect.Width <= 0 || Rect.Height <= 0)
            {
                Rect = new Rectangle(Image.Width - 1, 0, 1, Image.Height);
            }
            // The slice is copied to its own bitmap at the same size, so the copy is unscaled.
            Bitmap TemporaryBitmap = new Bitmap(Rect.Width, Rect.Height);
            Graphics TPGraphics = Graphics.FromImage(TemporaryBitmap);
            try
            {
                TPGraphics.DrawImage(Image, new Rectangle(0, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), Rect, GraphicsUnit.Pixel);
            }
            finally
            {
                if (TPGraphics != null) TPGraphics.Dispose();
            }
            // The slice doubles until it covers the missing width. Example: a 100 px image grown
            // to 368 with a 1 px slice needs 268 px, so it goes 1, 2, 4 … 256, 512 and stops at
            // 512; the excess is clipped by the result's size.
            while (TemporaryBitmap.Width < S.Width - Image.Width)
            {
                Bitmap Tpimage = new Bitmap(TemporaryBitmap.Width * 2, TemporaryBitmap.Height);
                Graphics g = Graphics.FromImage(Tpimage);
                try
                {
                    g.DrawImage(TemporaryBitmap, new Rectangle(0,0,TemporaryBitmap.Width,TemporaryBitmap.Height), new Rectangle(0,0,TemporaryBitmap.Width,TemporaryBitmap.Height),GraphicsUnit.Pixel);
                    g.DrawImage(TemporaryBitmap, new Rectangle(TemporaryBitmap.Width, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), new Rectangle(0, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), GraphicsUnit.Pixel);

                }
                finally
                {
                    if (g != null) g.Dispose();
                }
                TemporaryBitmap.Dispose();
                // A copy of the doubled bitmap becomes the new tile, and the intermediate bitmap
                // is disposed so each round leaves a single tile.
                TemporaryBitmap = new Bitmap(Tpimage);
                Tpimage.Dispose();
            }
            // The result is exactly S; the tile is drawn from x = Image.Width and anything past
            // S.Width falls outside the bitmap.
            Bitmap Result = new Bitmap(S.Width,S.Height);
            Graphics TPGraphics1 = Graphics.FromImage(Result);
            try
            {
                TPGraphics1.DrawImage(Image, new Rectangle(0, 0, Image.Width, Image.Height), new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
                TPGraphics1.DrawImage(TemporaryBitmap, new Rectangle(Image.Width, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), new Rectangle(0, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), GraphicsUnit.Pixel);
            }
            finally
            {
                if (TPGraphics1 != null) TPGraphics1.Dispose();
                // The tile is disposed here, so only the returned bitmap remains; the caller
                // stores it in place of the original image.
                TemporaryBitmap.Dispose();
            }

            return Result;
        }
        /// <summary>
        /// The vertical twin of ImageAddWidth: the original goes on top and repeated copies of a
        /// slice fill downward to height S.Height.
        /// </summary>
        private Bitmap ImageAddHeight(Bitmap Image, Size S, Rectangle Rect)
        {
            if (Rect.Width <= 0 || Rect.Height <= 0)
            {
               // An empty slice falls back to the last one-pixel row of the image at full width.
               Rect = new Rectangle(0, Image.Height - 1, Image.Width, 1);
            }
            Bitmap TemporaryBitmap = new Bitmap(Rect.Width, Rect.Height);
            Graphics TPGraphics = Graphics.FromImage(TemporaryBitmap);
            try
            {
                TPGraphics.DrawImage(Image, new Rectangle(0, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), Rect, GraphicsUnit.Pixel);
            }
            finally
            {
                if (TPGraphics != null) TPGraphics.Dispose();
            }
            // Doubling stops once the tile is at least S.Height minus the image height; a 1 px
            // slice needing 150 px grows to 256.
            while (TemporaryBitmap.Height < S.Height - Image.Height)
            {
                Bitmap Tpimage = new Bitmap(TemporaryBitmap.Width, TemporaryBitmap.Height * 2);
                using (Graphics g = Graphics.FromImage(Tpimage))
                {
                    g.DrawImage(TemporaryBitmap, new Rectangle(0, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), new Rectangle(0, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), GraphicsUnit.Pixel);
                    g.DrawImage(TemporaryBitmap, new Rectangle(0, TemporaryBitmap.Height, TemporaryBitmap.Width, TemporaryBitmap.Height), new Rectangle(0, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), GraphicsUnit.Pixel);
                }
                TemporaryBitmap.Dispose();
                TemporaryBitmap = new Bitmap(Tpimage);
                Tpimage.Dispose();
            }

            Bitmap Result = new Bitmap(S.Width, S.Height);
            Graphics TPGraphics1 = Graphics.FromImage(Result);
            try
            {
                TPGraphics1.DrawImage(Image, new Rectangle(0, 0, Image.Width, Image.Height), new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
                // The tile starts right below the original and is clipped at the bottom of the
                // result.
                TPGraphics1.DrawImage(TemporaryBitmap, new Rectangle(0, Image.Height, TemporaryBitmap.Width, TemporaryBitmap.Height), new Rectangle(0, 0, TemporaryBitmap.Width, TemporaryBitmap.Height), GraphicsUnit.Pixel);
            }
            finally
            {
                if (TPGraphics1 != null) TPGraphics1.Dispose();
                TemporaryBitmap.Dispose();
            }

            return Result;
        }
        #endregion
        #region DllImport
        /// <summary>
        /// The region handle is carried as an int in these signatures; passing 0 to SetWindowRgn
        /// removes the window region.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern int CreateRoundRectRgn(int x1, int y1, int x2, int y2, int x3, int y3);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SetWindowRgn(IntPtr hwnd, int hRgn, Boolean bRedraw);
        #endregion

        #endregion

        #region 窗体圆角
        /// <summary>
        /// Every Invalidate, including each Skin* setter, rebuilds the window region, or clears it
        /// when SkinIsFillet is false. The +1 on width and height is needed because
        /// CreateRoundRectRgn leaves out the right and bottom edges. _FilletSize is the width and
        /// height of the corner ellipse.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            if (_IsFillet)
            {
                // Example: a 378x236 client gives the region (0, 0, 379, 237) with 4x4 corner
                // ellipses. Reading this.Handle creates the window handle if it does not exist
                // yet.
                SetWindowRgn(this.Handle, CreateRoundRectRgn(0, 0, this.ClientRectangle.Width + 1, this.ClientRectangle.Height + 1, _FilletSize, _FilletSize), true);
            }
            else
            {
                SetWindowRgn(this.Handle, 0, true);
            }
            // The region is applied before the base call, so the Invalidated event fires after the
            // window already has its new shape.
            base.OnInvalidated(e);
        }
        #endregion





        /// <summary>
        /// Disposes the designer container when it exists, then lets the form release its handle
        /// and child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
