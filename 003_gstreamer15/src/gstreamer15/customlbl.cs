using System.Windows.Forms;
using System.Drawing;

namespace gstreamer15
{
internal class customlbl : System.Windows.Forms.Label
{
 private int m_RotateAngle = 0;
 public int RotateAngle 
 {
 get { return m_RotateAngle;}
 set 
 { 
 m_RotateAngle=value;
 this.Invalidate(); // redraws label
 }
 }

 private string m_NewText = string.Empty;
 public string NewText 
 {
 get { return m_NewText;}
 set 
 { 
 m_NewText=value;
 // Set from GStreamer's bus thread: the redraw is queued on the UI thread.
 if (this.InvokeRequired)
 this.BeginInvoke((MethodInvoker)(() => this.Invalidate()));
 else
 this.Invalidate(); // redraws label
 }
 }

 /// <summary>
 /// Draws NewText, not Text, rotated about the label's centre.
 /// </summary>
 protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
 {
  System.Drawing.Brush fontBrush = new System.Drawing.SolidBrush(this.ForeColor);
 e.Graphics.TranslateTransform(this.Width/2,this.Height/2); // sets 0,0 of the graphics object to our sweet spot (Should be in the middle of the Label)
 e.Graphics.RotateTransform(RotateAngle); // will rotate our text around the new 0,0 of our graphic object

 // The string's top-left corner sits at the centre, so the text extends away from the middle
 // rather than being centred on it.
 e.Graphics.DrawString(NewText, this.Font, fontBrush, 0, 0); // use 0,0 because we translated the graphics object
 fontBrush.Dispose();
 // The base class then paints the ordinary Text as well.
 base.OnPaint(e);
 }
}
}
