using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
 
namespace ECMCommander.Controls
{
	#region Smoothy status control
 
	/// <summary>
	/// This class is used for animating the status control.
	/// </summary>
	public class SmoothyStatusControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Timer tmrIncOffset;
	
		/// <summary>
		/// Stops the worker and the timer after the handle is gone, so no further invalidates are
		/// queued on a destroyed window.
		/// </summary>
		protected override void DestroyHandle()
		{
			base.DestroyHandle ();	
			Disable();
		}
 
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved (e);
			Disable();
		}
		
		private int m_currentOffset = 0;
		private Bitmap m_rollingBitmap = null;
		private Color m_color1 = Color.Orange ;
		private Color m_color2 = Color.WhiteSmoke ;
 
		private Color m_topLineColor = Color.Transparent;
		private int m_offsetStep = 20;
 
		private IncrementorThread m_incThread = null;
		private ThreadSafePropertySetter m_setter = null;
 
		public SmoothyStatusControl()
		{
			InitializeComponent ();
			SetStyle (ControlStyles.DoubleBuffer,true);
			SetStyle (ControlStyles.AllPaintingInWmPaint,true);
 
			m_setter = new ThreadSafePropertySetter(this);
		}
 
		public void Disable ()
		{
			if (m_incThread != null) 
			{
				m_incThread.Stop();
				m_incThread = null;
			}
		
			tmrIncOffset.Enabled = false;
		}
		public void Enable ()
		{
			tmrIncOffset.Enabled = true;
		}
		/// <summary>
		/// The thread calls this method to increment the CurrentOffset proprerty.
		/// </summary>
		public void IncrementCV ()
		{
			m_currentOffset += m_offsetStep;
			Invalidate();
		}
 
		/// <summary>
		/// Gets or sets the first color of the markee.
		/// </summary>
		[Browsable(true)]
		public Color Color1 
		{
			get {return m_color1;}
			// Changing a colour rebuilds the strip straight away rather than waiting for the next
			// paint.
			set 
			{
				m_color1 = value;
				refreshBitmap();
			}
		}
		/// <summary>
		/// Gets or sets the second color of the markee.
		/// </summary>
		[Browsable(true)]
		public Color Color2
		{
			get {return m_color2;}
			set 
			{
				m_color2 = value;
				refreshBitmap();
			}
		}
		/// <summary>
		/// Gets or sets the CurrentMarqueOffset property.
		/// </summary>
		[Browsable(true)]
		public int CurrentOffset
		{
			get {return m_currentOffset;}
			set 
			{
				m_currentOffset = value;
				Invalidate();
			}
		}
		/// <summary>
		/// Gets or sets the color of the status line on top of the markee.
		/// </summary>
		[Browsable(true)]
		public Color TopLineColor
		{
			get {return m_topLineColor;}
			set 
			{
				m_topLineColor = value;
				refreshBitmap();
			}
		}
 
		private void createRollingBitmap (bool forceChange)
		{
			if (!forceChange) 
			{
				if (m_rollingBitmap == null) 
				{
					forceChange = true;
				}
				else 
				{
					Rectangle r = ClientRectangle;
					// The strip is meant to be twice the client width, yet a new one is built at
					// client width, so this size check fails and the bitmap is rebuilt on every
					// paint.
					if (m_rollingBitmap.Width != r.Width*2 || m_rollingBitmap.Height != r.Height) 
					{
						forceChange = true;
 
						m_rollingBitmap.Dispose();
					}
				}
			}
 
			// Generate a bitmap with a gradient from the first to the second color and back
			if (forceChange) 
			{
				Rectangle r = ClientRectangle;
				Rectangle rect1 = ClientRectangle;
				Rectangle rect2 = ClientRectangle;
				int w = Math.Max (r.Width, 2);
				int h = Math.Max (r.Height, 1);
				// The left half is one pixel wider and is filled last, so it covers the seam where
				// the two gradients meet. With width 415: left half is x 0..207, right half starts
				// at 207 with width 207.
				rect1 = new Rectangle (r.X,r.Y,w/2 + 1,h);
				rect2 = new Rectangle (w/2,r.Y,w/2,h);
 
				System.Drawing.Drawing2D.LinearGradientBrush br1 = new System.Drawing.Drawing2D.LinearGradientBrush (rect1,m_color1 ,m_color2 ,System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
				System.Drawing.Drawing2D.LinearGradientBrush br2 = new System.Drawing.Drawing2D.LinearGradientBrush (rect2,m_color2 ,m_color1 ,System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
				Bitmap b = new Bitmap (w,h);
				Graphics g = System.Drawing.Graphics.FromImage(b);
 
				g.FillRectangle (br2 , rect2);
				g.FillRectangle (br1 , rect1);
				
				br1.Dispose();
				br2.Dispose();
				g.Dispose();
				
				m_rollingBitmap = b;
			}
		}
		private void refreshBitmap ()
		{
			createRollingBitmap (true);
			Invalidate();
		}
 
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
 
			createRollingBitmap (false);
 
			if (e.ClipRectangle.Width > 0 && e.ClipRectangle.Height > 0) 
			{
				// Everything is drawn into an off-screen bitmap the size of the clip, laid out in
				// control coordinates, and then copied at the clip's position.
				Bitmap b = new Bitmap (e.ClipRectangle.Width ,e.ClipRectangle.Height);
				Graphics g = System.Drawing.Graphics.FromImage(b);
				g.TranslateTransform (-e.ClipRectangle.X, -e.ClipRectangle.Y);
 
				// Wraps the offset back once it passes the strip width so the source rectangles
				// below stay inside the bitmap; an offset exactly equal to the width is kept and
				// drawn as a zero-width right slice.
				if (m_currentOffset > m_rollingBitmap.Width) m_currentOffset -= m_rollingBitmap.Width;
				int offs = m_currentOffset;
				if (offs == 0) 
				{
					Rectangle r = new Rectangle (0,0,m_rollingBitmap.Width,m_rollingBitmap.Height);
					g.DrawImage (m_rollingBitmap , 0,0 , r , GraphicsUnit.Pixel );
				}
				else 
				{
					// Draws the right-hand slice of the strip at the left edge and the rest after
					// it, so the gradient seems to scroll right. With width 830 and offset 200,
					// source x 630..829 goes to 0..199 and 0..629 goes to 200..829.
					Rectangle r1 = new Rectangle (m_rollingBitmap.Width-offs , 0 , offs , m_rollingBitmap.Height );
					Rectangle r2 = new Rectangle (0 , 0 , m_rollingBitmap.Width - offs , m_rollingBitmap.Height);
					g.DrawImage (m_rollingBitmap , 0 , 0 , r1  , GraphicsUnit.Pixel );					
					g.DrawImage (m_rollingBitmap , offs , 0 , r2 , GraphicsUnit.Pixel );
				}
 
				// Transparent marks the top line as switched off; any other colour draws a
				// one-pixel line along the top row.
				if (m_topLineColor != Color.Transparent ) 
				{
					Pen p = new Pen (m_topLineColor );
					g.DrawLine (p, 0, 0, e.ClipRectangle.Right , 0);
					p.Dispose();
				}
 
				e.Graphics.DrawImage (b , e.ClipRectangle.X , e.ClipRectangle.Y );
 
				g.Dispose();
				b.Dispose();
			}
		}//onpaint
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			Invalidate();
		}
 
		#region Incrementor thread
 
		private class IncrementorThread
		{
			private SmoothyStatusControl	m_sc = null;
			private bool					m_shutdown = false;
			private Thread					m_thread = null;
			private ThreadSafePropertySetter m_setter = null;
 
			public IncrementorThread (SmoothyStatusControl sc , ThreadSafePropertySetter setter)
			{
				m_sc = sc;
				m_setter = setter;
				m_thread = new Thread ( new ThreadStart(threadCallback));
				m_thread.Start();
			}
 
			/// <summary>
			/// Calls IncrementCV through the setter about every 50 ms until Stop is called; Stop
			/// only sets the flag, so one more call can happen after it.
			/// </summary>
			private void threadCallback ()
			{
				while (!m_shutdown) 
				{
					m_setter.CallMethod (m_sc,"IncrementCV" , new object[] {} );
					Thread.Sleep (50);
				}
			}
			public void Stop ()
			{
				m_shutdown = true;
			}
		}
		#endregion
 
		/// <summary>
		/// Timer path: adds one step of 20 pixels every 50 ms on the UI thread.
		/// </summary>
		private void tmrIncOffset_Tick(object sender, System.EventArgs e)
		{
			m_currentOffset += m_offsetStep;
			Invalidate();
		}
 
		#region Windows Forms Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
 
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
 
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tmrIncOffset = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// tmrIncOffset
			// 
			this.tmrIncOffset.Interval = 50;
			this.tmrIncOffset.Tick += new System.EventHandler(this.tmrIncOffset_Tick);
			// 
			// SmoothyStatusControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "SmoothyStatusControl";
			this.Size = new System.Drawing.Size(415, 30);
			this.ResumeLayout(false);
 
		}
		#endregion
		#endregion
	}
 
	#endregion
}
