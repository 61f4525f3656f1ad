/*
 * Drives the main window as a user would: drawing with the mouse, painting held-out digits onto
 * the canvas and pressing Recognize and Clear. It then checks the prediction, the layer maps and
 * canvas pixels. The first test instead starts the whole program on its own thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MnistNet.Tests
{
	public class MainFormTests
	{
		static MainForm OpenForm()
		{
			Program.InitializeRuntime();
			var form = new MainForm();
			form.Show();
			return form;
		}

		// Paints a 28×28 digit (one byte a pixel) over the whole 256×256 drawing box.
		static void Paint(MainForm form, byte[] digits, int index)
		{
			// Each byte becomes a grey level, with 0 black and 255 white. DrawImage then scales
			// the 28×28 image up to 256×256.
			var small = new Bitmap(28, 28);
			for (int y = 0; y < 28; y++)
				for (int x = 0; x < 28; x++)
				{
					int g = digits[index * 784 + y * 28 + x];
					small.SetPixel(x, y, Color.FromArgb(g, g, g));
				}
			using (var g = Graphics.FromImage(form.MainDrawingBox.bitmap))
				g.DrawImage(small, 0, 0, 256, 256);
		}

		static byte[] HeldOutDigits()
		{
			var stream = typeof(MainFormTests).Assembly.GetManifestResourceStream("digits.bin");
			// Ten digits of 784 bytes each; the digit at index k is expected to be read as k.
			var data = new byte[7840];
			stream.Read(data, 0, data.Length);
			return data;
		}

		[Fact]
		public void StartOpensTheWindowAndEndsTheRuntimeWhenItCloses()
		{
			var output = new StringWriter();
			Console.SetOut(output);
			// Windows Forms needs an STA thread. The loop then polls for up to 20 seconds (200 ×
			// 100 ms) until the window appears.
			var main = new Thread(Program.Main);
			main.SetApartmentState(ApartmentState.STA);
			main.Start();
			MainForm form = null;
			for (int i = 0; i < 200 && form == null; i++)
			{
				Thread.Sleep(100);
				form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
			}
			Assert.NotNull(form);
			string title = null;
			int panels = 0;
			// The form belongs to the other thread, so it is read and closed through Invoke. Join
			// must then return within 20 seconds.
			form.Invoke((Action)(() => { title = form.Text; panels = form.Controls.OfType<Panel>().Count(); Assert.NotNull(form.Icon); form.Close(); }));
			Assert.True(main.Join(20000));
			Assert.Equal("PABCSoft - MnistNet", title);
			Assert.Equal(10, panels);
		}

		[Fact]
		public void DrawPaintsWhiteDisksWithTheLeftButtonOnly()
		{
			var form = OpenForm();
			var box = form.MainDrawingBox;
			box.OnDrawBoxMouseDown(box, new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
			box.OnDrawBoxMouseMove(box, new MouseEventArgs(MouseButtons.Left, 0, 150, 100, 0));
			box.OnDrawBoxMouseMove(box, new MouseEventArgs(MouseButtons.Right, 0, 50, 50, 0));
			// This pixel lies 11 px right of and below the mouse-down point and must turn white.
			// The next pixel sits at the same offset from the left-button move point and must stay
			// black.
			Assert.Equal(Color.White.ToArgb(), box.bitmap.GetPixel(111, 111).ToArgb());
			Assert.Equal(Color.Black.ToArgb(), box.bitmap.GetPixel(161, 111).ToArgb());
			form.Close();
		}

		[Fact]
		public void RecogniseShowsEveryLayerAndTheRightDigit()
		{
			var form = OpenForm();
			var digits = HeldOutDigits();
			for (int k = 0; k < 10; k++)
			{
				Paint(form, digits, k);
				form.RecognizeButton.PerformClick();
				Assert.Equal(k.ToString(), form.PredictionResult.Text);
			}
			foreach (var map in new[] { form.Conv1Map8, form.ReLU1Map8, form.Pool1Map8, form.Conv2Map16, form.ReLU2Map16, form.Pool2Map16, form.FC1Map10, form.SM1Map10 })
				Assert.NotNull(map.Image);
			form.Close();
		}

		[Fact]
		public void ClearBlanksTheCanvasTheMapsAndThePrediction()
		{
			var form = OpenForm();
			Paint(form, HeldOutDigits(), 3);
			form.RecognizeButton.PerformClick();
			form.ClearButton.PerformClick();
			// The canvas centre, where the painted digit was, must be black again.
			Assert.Equal(Color.Black.ToArgb(), form.MainDrawingBox.bitmap.GetPixel(128, 128).ToArgb());
			Assert.Null(form.Conv1Map1.Image);
			Assert.Null(form.SM1Map10.Image);
			Assert.Equal("", form.PredictionResult.Text);
			form.Close();
		}
	}
}
