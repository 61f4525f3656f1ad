/*
 * A black canvas the user paints on with the left mouse button. MouseDown records the pointer
 * position, and each move with the button held stamps a white 22-pixel disc there, then records
 * the new position. Clear paints the whole bitmap black again.
 */
namespace MnistNet {
public sealed class DrawingBox : System.Windows.Forms.PictureBox
{
internal System.Drawing.Bitmap bitmap;
internal System.Drawing.Graphics graphics;
internal int lastX;
internal int lastY;
public void Initialize() { }
public DrawingBox(
int w, int h)
 { Initialize();
bitmap = new System.Drawing.Bitmap(w, h);
this.Size = new System.Drawing.Size(w, h);
this.Image = bitmap;
// Kept for Clear; it draws into the same bitmap the control shows, as does the short-lived
// Graphics in OnDrawBoxMouseMove.
graphics = System.Drawing.Graphics.FromImage(bitmap);
graphics.Clear(System.Drawing.Color.Black);
this.Invalidate();
this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
this.MouseDown += OnDrawBoxMouseDown;
this.MouseMove += OnDrawBoxMouseMove;
 }
internal void OnDrawBoxMouseDown(
object sender, System.Windows.Forms.MouseEventArgs E)
{
if (E.Button == System.Windows.Forms.MouseButtons.Left)
{
lastX = E.X;
lastY = E.Y;
}
}
internal void OnDrawBoxMouseMove(
object sender, System.Windows.Forms.MouseEventArgs E)
{
if (E.Button == System.Windows.Forms.MouseButtons.Left)
{
System.Drawing.Graphics g = System.Drawing.Graphics.FromImage((sender as System.Windows.Forms.PictureBox).Image);
g.FillEllipse(System.Drawing.Brushes.White, lastX, lastY, 22, 22);
g.Dispose();
lastX = E.X;
lastY = E.Y;
(sender as System.Windows.Forms.PictureBox).Invalidate();
}
}
public void Clear()
{
graphics.Clear(System.Drawing.Color.Black);
this.Invalidate();
}
protected internal DrawingBox() { Initialize(); }
}
}
