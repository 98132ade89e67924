/*
 * Checks the skinned form SkinFrom and the image button SkinButtom without real artwork. TestForm
 * fills every skin image slot with blank bitmaps of fixed sizes, giving 30 px top pieces and 26×19
 * px title buttons. It exposes button locations, a repaint and a direct WM_NCHITTEST call, while
 * TestButtom exposes the protected mouse handlers. Button positions are read only after the form
 * has painted, either shown and refreshed or drawn into a bitmap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Skin;
using Skin.SkinFrom;
using Xunit;

namespace Tests
{
    /// <summary>SkinFrom painted under Xvfb with placeholder images; SkinButtom's mouse images.</summary>
    public class SkinTests
    {
        class TestForm : SkinFrom
        {
            public TestForm()
            {
                // These sizes drive the expected numbers: the 30 px corner height sets the caption
                // depth and the 26 px button width sets the offsets from the right edge.
                Bitmap corner = new Bitmap(10, 30), edge = new Bitmap(5, 10), foot = new Bitmap(10, 5), but = new Bitmap(26, 19);
                SkinLiftTopImage = corner; SkinTopImage = corner; SkinRightTopImage = corner;
                SkinLeftImage = edge; SkinRightImage = edge; SkinBodyImage = new Bitmap(10, 10);
                SkinLeftBottonImage = foot; SkinBottonImage = foot; SkinRightBottonImage = foot;
                SkinSetCloseButNormalImage = but; SkinSetMaxButNormalImage = but; SkinSetRestButNormalImage = but; SkinSetMiniButNormalImage = but;
                Text = "Skin";
                StartPosition = FormStartPosition.Manual;
                Bounds = new Rectangle(50, 40, 300, 200);
            }

            /// <summary>
            /// Buttons are looked up by control name, so names such as "CloseBut" must match those
            /// the form uses.
            /// </summary>
            public Point But(string name) { return Controls[name].Location; }

            /// <summary>
            /// Refresh repaints at once, and DoEvents then handles any messages the paint left
            /// queued.
            /// </summary>
            public void Repaint() { Refresh(); Application.DoEvents(); }

            /// <summary>WM_NCHITTEST at a client point, LParam in screen coordinates as Windows sends it.</summary>
            public int HitTest(int x, int y)
            {
                Point p = PointToScreen(new Point(x, y));
                // Packs screen Y into the high word and screen X into the low word of LParam.
                Message m = Message.Create(Handle, 0x84, IntPtr.Zero, new IntPtr((p.Y << 16) | p.X));
                WndProc(ref m);
                // WndProc is called directly, and the hit code it wrote into Result is returned.
                return m.Result.ToInt32();
            }
        }

        /// <summary>
        /// Exposes the protected mouse handlers so state changes can be driven without real input.
        /// Down and Up use the left button at (5,5).
        /// </summary>
        class TestButtom : SkinButtom
        {
            public void Hover() { OnMouseEnter(EventArgs.Empty); }
            public void Out() { OnMouseLeave(EventArgs.Empty); }
            public void Down() { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)); }
            public void Up() { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)); }
        }

        [Fact]
        public void CloseButtonPinnedToRightEdge()
        {
            using (TestForm f = new TestForm())
            {
                f.Show();
                f.Repaint();
                // Close sits 1 px in from the right and top of the 300 px form. Max and Mini step
                // left by 27 each, one button width plus 1 px.
                Assert.Equal(new Point(300 - 26 - 1, 1), f.But("CloseBut"));
                Assert.Equal(new Point(300 - 26 - 1 - 27, 1), f.But("MaxBut"));
                Assert.Equal(new Point(300 - 26 - 1 - 54, 1), f.But("MiniBut"));

                f.Width = 400;
                // SkinCloseButLocation acts as an offset: x moves left by 4 and y down by 2,
                // giving (369, 3) on the 400 px form.
                f.SkinCloseButLocation = new Point(4, 2);
                f.Repaint();
                Assert.Equal(new Point(400 - 26 - 1 - 4, 3), f.But("CloseBut"));
            }
        }

        [Fact]
        public void MaxAndRestSwapWithWindowState()
        {
            // Xvfb has no window manager, so a shown form reads its WindowState back as Normal;
            // this form stays unshown and paints into a bitmap.
            using (TestForm f = new TestForm())
            using (Bitmap shot = new Bitmap(300, 200))
            {
                f.DrawToBitmap(shot, new Rectangle(0, 0, 300, 200));
                Point slot = f.But("MaxBut");
                Assert.Equal(new Point(300 - 26 - 1 - 27, 1), slot);
                // A button that is not in use is parked above the form, so a negative Y means it
                // is hidden.
                Assert.True(f.But("RestBut").Y < 0);

                f.WindowState = FormWindowState.Maximized;
                f.DrawToBitmap(shot, new Rectangle(0, 0, 300, 200));
                // Maximizing swaps the pair, and Rest takes Max's slot.
                Assert.Equal(slot, f.But("RestBut"));
                Assert.True(f.But("MaxBut").Y < 0);

                f.WindowState = FormWindowState.Normal;
                f.DrawToBitmap(shot, new Rectangle(0, 0, 300, 200));
                Assert.Equal(slot, f.But("MaxBut"));
                Assert.True(f.But("RestBut").Y < 0);
            }
        }

        [Fact]
        public void NcHitTestAnswersCaptionCornersAndEdges()
        {
            using (TestForm f = new TestForm())
            {
                f.Show();
                // Codes are the standard HT values: 10 to 17 are left, right, top, top-left,
                // top-right, bottom, bottom-left and bottom-right.
                Assert.Equal(1, f.HitTest(150, 100));   // HTCLIENT
                Assert.Equal(2, f.HitTest(150, 30));    // HTCAPTION up to SkinFormTop
                // y 31 is the first row below the 30 px caption.
                Assert.Equal(1, f.HitTest(150, 31));
                Assert.Equal(13, f.HitTest(4, 4));      // corners, 5 px
                Assert.Equal(14, f.HitTest(296, 2));
                Assert.Equal(16, f.HitTest(2, 196));
                Assert.Equal(17, f.HitTest(296, 196));
                Assert.Equal(12, f.HitTest(150, 2));    // edges, 3 px
                Assert.Equal(15, f.HitTest(150, 198));
                Assert.Equal(10, f.HitTest(2, 100));
                Assert.Equal(11, f.HitTest(298, 100));

                // With border moving turned off, the corner point falls back to caption and the
                // edge point to client, so these points give no resize codes.
                f.SkinIsFormBorderMove = false;
                Assert.Equal(2, f.HitTest(2, 2));
                Assert.Equal(1, f.HitTest(2, 100));
            }
        }

        [Fact]
        public void TopImageIsNotSqueezedAfterTheFormShrinks()
        {
            // Red on the left 5 px of a top image 20 px high, drawn at the 30 px corner height.
            // Growing the form widens the image; after it shrinks the red must still be 5 px wide.
            Bitmap top = new Bitmap(10, 20);
            using (Graphics g = Graphics.FromImage(top)) g.FillRectangle(Brushes.Red, 0, 0, 5, 20);
            using (TestForm f = new TestForm { SkinTopImage = top })
            using (Bitmap big = new Bitmap(600, 500), shot = new Bitmap(300, 200))
            {
                f.Size = big.Size;
                f.DrawToBitmap(big, new Rectangle(Point.Empty, big.Size));
                f.Size = shot.Size;
                f.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
                // The top image starts after the 10 px left corner, so x 14 is 4 px into it and
                // stays inside the 5 px red strip only if the image keeps its width.
                Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(10 + 4, 2).ToArgb());
            }
        }

        [Fact]
        public void SkinButtomShowsImageOnMouseEvents()
        {
            Bitmap normal = new Bitmap(2, 2), focus = new Bitmap(2, 2), down = new Bitmap(2, 2);
            using (TestButtom b = new TestButtom { SkinNormalImage = normal, SkinFocusImage = focus, SkinDownImage = down })
            {
                // The normal image shows as soon as it is assigned, before any mouse event.
                Assert.Same(normal, b.BackgroundImage);
                b.Hover();
                Assert.Same(focus, b.BackgroundImage);
                b.Down();
                Assert.Same(down, b.BackgroundImage);
                b.Up();
                // Releasing the button returns to the normal image, not the focus image, even
                // though the pointer never left.
                Assert.Same(normal, b.BackgroundImage);
                b.Hover();
                b.Out();
                // Leaving after a hover also restores the normal image.
                Assert.Same(normal, b.BackgroundImage);
            }
        }
    }
}
