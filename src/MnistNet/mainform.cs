/*
 * Builds a fixed-size window that reads a hand-drawn digit and shows every intermediate stage of a
 * small convolutional network next to the final guess. At construction the form unpacks a gzip
 * model resource into memory and reads six weight and bias tensors from it in a fixed order. It
 * then lays out one column of picture boxes per stage. A click on the recognize button runs
 * Recognize, which shrinks the drawing to 28 by 28 and passes it through the Layers stages,
 * handing each stage's bitmaps to the matching Set method; the index of the largest softmax value
 * becomes the shown prediction. ClearInput empties the drawing, every picture box and the
 * prediction, while the weight fields are written only by this class's constructor and read only
 * by Recognize.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;
namespace MnistNet
{
	/// <summary>
	/// Holds both the controls and the model parameters, so one instance carries the whole
	/// application state; all work runs inside its click handlers on the UI thread.
	/// </summary>
	public sealed class MainForm : Form
	{
		// конструктор.
		public MainForm()
		{
			// InitializeFields has an empty body, so this call changes nothing before the controls
			// and weights are set up.
			InitializeFields();
			// конструктор - начало.
			
			// элементы формы.
			Text = ("PABCSoft - " + this.GetType().Namespace);
			
			// Looks up the embedded image by this exact name, turns it into a bitmap and wraps a
			// native icon handle around it. GetManifestResourceStream returns null when no
			// resource has that name, and the bitmap constructor then throws, so renaming the
			// resource stops the form from being built.
			Icon = Icon.FromHandle(new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("MainIcon.jpg")).GetHicon());
			// 856 by 480 is exactly the span of the layout: the prediction panel ends at 750 + 96
			// = 846, plus a 10-pixel margin, and the 445-high panels start at 25 and end at 470,
			// plus 10.
			ClientSize = new Size(856, 480);
			// A fixed border with no minimize or maximize box keeps the window at this size, which
			// the absolute coordinates of every control below rely on.
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MinimizeBox = false;
			MaximizeBox = false;
			
			// параметры слоёв.
			MemoryStream ModelStream = Decompress(Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType().Namespace + ".PABCModel"));
			// The six loads must stay in this order because each continues reading the shared
			// stream where the previous one stopped: Conv1 weights (8 × 1 × 5 × 5 = 200 floats),
			// Conv1 biases (8), Conv2 weights (16 × 8 × 5 × 5 = 3200), Conv2 biases (16), FC1
			// weights (10 × 784 = 7840) and FC1 biases (10). That is 11274 floats, or 45096 bytes,
			// the size Decompress allocates.
			Conv1Filters = LoadWeights(8, 1, 5, 5, ModelStream);
			Conv1Biases = LoadBiases(8, ModelStream);
			Conv2Filters = LoadWeights(16, 8, 5, 5, ModelStream);
			Conv2Biases = LoadBiases(16, ModelStream);
			// Each of the ten FC1 tensors is 1 by 1 with depth 784, one weight per input value;
			// 784 equals 16 × 7 × 7, the count and size of the Pool2 boxes.
			FC1Filters = LoadWeights(10, 784, 1, 1, ModelStream);
			FC1Biases = LoadBiases(10, ModelStream);

			// элементы входного ряда.
			InputLabel = new Label { Text = "Input", Width = 256 + 10, Height = 25, TextAlign = ContentAlignment.MiddleCenter };
			InputLabel.Left = 10;
			Controls.Add(InputLabel);
			// Height 256 + 169 + 20 = 445 equals the 420 + 25 used by every stage column, so all
			// panels share a bottom edge at 25 + 445 = 470.
			InputPanel = new Panel { Width = 256 + 10, Height = 256 + 169 + 20, Left = 10, Top = 25, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
			// The drawing area is 256 pixels square with 5-pixel side margins inside the 266-pixel
			// panel; Recognize later scales its bitmap down to 28 by 28.
			MainDrawingBox = new DrawingBox(256, 256) { Top = 64, Left = 5 };
			InputPanel.Controls.Add(MainDrawingBox);
			// The buttons sit directly under the drawing area, at 64 + 256 = 320 and 320 + 30 =
			// 350, each as wide as the drawing.
			RecognizeButton = new Button { Top = 256 + 64, Left = 5, Width = 256, Height = 30, Text = "Распознать!" };
			// Recognize runs the whole pipeline on each click; the second button's handler,
			// ClearInput, resets everything it produced.
			RecognizeButton.Click += Recognize;
			InputPanel.Controls.Add(RecognizeButton);
			ClearButton = new Button { Top = 256 + 64 + 30, Left = 5, Width = 256, Height = 30, Text = "Очистить" };
			ClearButton.Click += ClearInput;
			InputPanel.Controls.Add(ClearButton);
			Controls.Add(InputPanel);
			
			// элементы первого преобразования.
			Conv1Label = new Label { Text = "Conv1", Left = 286, Width = 48, Height = 25, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(Conv1Label);
			Conv1Panel = new Panel { Top = 25, Left = 286, Width = 48, Height = 420 + 25, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
			// Conv1 boxes are 28 pixels square at a 38-pixel pitch (28 + 10). The eight span y =
			// 75 to 341 + 28 = 369, centered at 222, the middle of the 445-high panel; left 10
			// centers a 28-wide box in the 48-wide column.
			Conv1Map1 = new PictureBox { Top = 75, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv1Panel.Controls.Add(Conv1Map1);
			Conv1Map2 = new PictureBox { Top = 113, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv1Panel.Controls.Add(Conv1Map2);
			Conv1Map3 = new PictureBox { Top = 151, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv1Panel.Controls.Add(Conv1Map3);
			Conv1Map4 = new PictureBox { Top = 189, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv1Panel.Controls.Add(Conv1Map4);
			Conv1Map5 = new PictureBox { Top = 227, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv1Panel.Controls.Add(Conv1Map5);
			Conv1Map6 = new PictureBox { Top = 265, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv1Panel.Controls.Add(Conv1Map6);
			Conv1Map7 = new PictureBox { Top = 303, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv1Panel.Controls.Add(Conv1Map7);
			Conv1Map8 = new PictureBox { Top = 341, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv1Panel.Controls.Add(Conv1Map8);
			Controls.Add(Conv1Panel);
			
			// элементы первой релюшки.
			ReLU1Label = new Label { Text = "ReLU1", Left = 344, Width = 48, Height = 25, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(ReLU1Label);
			ReLU1Panel = new Panel { Top = 25, Left = 344, Width = 48, Height = 420 + 25, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
			ReLU1Map1 = new PictureBox { Top = 75, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU1Panel.Controls.Add(ReLU1Map1);
			ReLU1Map2 = new PictureBox { Top = 113, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU1Panel.Controls.Add(ReLU1Map2);
			ReLU1Map3 = new PictureBox { Top = 151, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU1Panel.Controls.Add(ReLU1Map3);
			ReLU1Map4 = new PictureBox { Top = 189, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU1Panel.Controls.Add(ReLU1Map4);
			ReLU1Map5 = new PictureBox { Top = 227, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU1Panel.Controls.Add(ReLU1Map5);
			ReLU1Map6 = new PictureBox { Top = 265, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU1Panel.Controls.Add(ReLU1Map6);
			ReLU1Map7 = new PictureBox { Top = 303, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU1Panel.Controls.Add(ReLU1Map7);
			ReLU1Map8 = new PictureBox { Top = 341, Left = 10, Width = 28, Height = 28, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU1Panel.Controls.Add(ReLU1Map8);
			Controls.Add(ReLU1Panel);
			
			// элементы пулинга 1.
			Pool1Label = new Label { Text = "Pool1", Left = 402, Width = 48, Height = 25, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(Pool1Label);
			Pool1Panel = new Panel { Top = 25, Left = 402, Width = 48, Height = 420 + 25, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
			// Pool1 boxes are half size, 14 pixels at a 24-pixel pitch. From y = 131 to 299 + 14 =
			// 313 their middle is again 222, and left 17 puts their center at x = 24 like the
			// 28-pixel boxes.
			Pool1Map1 = new PictureBox { Top = 131, Left = 17, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool1Panel.Controls.Add(Pool1Map1);
			Pool1Map2 = new PictureBox { Top = 155, Left = 17, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool1Panel.Controls.Add(Pool1Map2);
			Pool1Map3 = new PictureBox { Top = 179, Left = 17, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool1Panel.Controls.Add(Pool1Map3);
			Pool1Map4 = new PictureBox { Top = 203, Left = 17, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool1Panel.Controls.Add(Pool1Map4);
			Pool1Map5 = new PictureBox { Top = 227, Left = 17, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool1Panel.Controls.Add(Pool1Map5);
			Pool1Map6 = new PictureBox { Top = 251, Left = 17, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool1Panel.Controls.Add(Pool1Map6);
			Pool1Map7 = new PictureBox { Top = 275, Left = 17, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool1Panel.Controls.Add(Pool1Map7);
			Pool1Map8 = new PictureBox { Top = 299, Left = 17, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool1Panel.Controls.Add(Pool1Map8);
			Controls.Add(Pool1Panel);
			
			// элементы второго преобразования.
			Conv2Label = new Label { Text = "Conv2", Left = 460, Width = 48, Height = 25, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(Conv2Label);
			Conv2Panel = new Panel { Top = 25, Left = 460, Width = 48, Height = 420 + 25, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
			// Sixteen 14-pixel boxes at a 24-pixel pitch fill y = 35 to 395 + 14 = 409, which
			// keeps this column centered at 222; left 10 + 7 = 17 lines them up with Pool1.
			Conv2Map1 = new PictureBox { Top = 35, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map1);
			Conv2Map2 = new PictureBox { Top = 59, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map2);
			Conv2Map3 = new PictureBox { Top = 83, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map3);
			Conv2Map4 = new PictureBox { Top = 107, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map4);
			Conv2Map5 = new PictureBox { Top = 131, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map5);
			Conv2Map6 = new PictureBox { Top = 155, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map6);
			Conv2Map7 = new PictureBox { Top = 179, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map7);
			Conv2Map8 = new PictureBox { Top = 203, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map8);
			Conv2Map9 = new PictureBox { Top = 227, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map9);
			Conv2Map10 = new PictureBox { Top = 251, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map10);
			Conv2Map11 = new PictureBox { Top = 275, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map11);
			Conv2Map12 = new PictureBox { Top = 299, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map12);
			Conv2Map13 = new PictureBox { Top = 323, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map13);
			Conv2Map14 = new PictureBox { Top = 347, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map14);
			Conv2Map15 = new PictureBox { Top = 371, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map15);
			Conv2Map16 = new PictureBox { Top = 395, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Conv2Panel.Controls.Add(Conv2Map16);
			Controls.Add(Conv2Panel);
			
			// элементы второй релюшки.
			ReLU2Label = new Label { Text = "ReLU2", Left = 518, Width = 48, Height = 25, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(ReLU2Label);
			ReLU2Panel = new Panel { Top = 25, Left = 518, Width = 48, Height = 420 + 25, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
			ReLU2Map1 = new PictureBox { Top = 35, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map1);
			ReLU2Map2 = new PictureBox { Top = 59, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map2);
			ReLU2Map3 = new PictureBox { Top = 83, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map3);
			ReLU2Map4 = new PictureBox { Top = 107, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map4);
			ReLU2Map5 = new PictureBox { Top = 131, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map5);
			ReLU2Map6 = new PictureBox { Top = 155, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map6);
			ReLU2Map7 = new PictureBox { Top = 179, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map7);
			ReLU2Map8 = new PictureBox { Top = 203, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map8);
			ReLU2Map9 = new PictureBox { Top = 227, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map9);
			ReLU2Map10 = new PictureBox { Top = 251, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map10);
			ReLU2Map11 = new PictureBox { Top = 275, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map11);
			ReLU2Map12 = new PictureBox { Top = 299, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map12);
			ReLU2Map13 = new PictureBox { Top = 323, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map13);
			ReLU2Map14 = new PictureBox { Top = 347, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map14);
			ReLU2Map15 = new PictureBox { Top = 371, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map15);
			ReLU2Map16 = new PictureBox { Top = 395, Left = 10 + 7, Width = 14, Height = 14, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			ReLU2Panel.Controls.Add(ReLU2Map16);
			Controls.Add(ReLU2Panel);
			
			// элементы пулинга 2.
			Pool2Label = new Label { Text = "Pool2", Left = 576, Width = 48, Height = 25, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(Pool2Label);
			Pool2Panel = new Panel { Top = 25, Left = 576, Width = 48, Height = 420 + 25, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
			// Pool2 boxes are 7 pixels at a 17-pixel pitch; sixteen of them cover y = 91 to 346 +
			// 7 = 353, centered at 222. Left 20 puts their center at 23.5, the nearest a 7-pixel
			// box gets to 24.
			Pool2Map1 = new PictureBox { Top = 91, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map1);
			Pool2Map2 = new PictureBox { Top = 108, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map2);
			Pool2Map3 = new PictureBox { Top = 125, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map3);
			Pool2Map4 = new PictureBox { Top = 142, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map4);
			Pool2Map5 = new PictureBox { Top = 159, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map5);
			Pool2Map6 = new PictureBox { Top = 176, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map6);
			Pool2Map7 = new PictureBox { Top = 193, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map7);
			Pool2Map8 = new PictureBox { Top = 210, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map8);
			Pool2Map9 = new PictureBox { Top = 227, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map9);
			Pool2Map10 = new PictureBox { Top = 244, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map10);
			Pool2Map11 = new PictureBox { Top = 261, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map11);
			Pool2Map12 = new PictureBox { Top = 278, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map12);
			Pool2Map13 = new PictureBox { Top = 295, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map13);
			Pool2Map14 = new PictureBox { Top = 312, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map14);
			Pool2Map15 = new PictureBox { Top = 329, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map15);
			Pool2Map16 = new PictureBox { Top = 346, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			Pool2Panel.Controls.Add(Pool2Map16);
			Controls.Add(Pool2Panel);
			
			// элементы полносвязного слоя.
			FC1Label = new Label { Text = "FC1", Left = 634, Width = 48, Height = 25, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(FC1Label);
			FC1Panel = new Panel { Top = 25, Left = 634, Width = 48, Height = 420 + 25, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
			// Ten 7-pixel boxes keep the 17-pixel pitch of Pool2 and start at 142, spanning 142 to
			// 302, centered at 222 and level with Pool2 boxes 4 to 13.
			FC1Map1 = new PictureBox { Top = 142, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map1);
			FC1Map2 = new PictureBox { Top = 159, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map2);
			FC1Map3 = new PictureBox { Top = 176, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map3);
			FC1Map4 = new PictureBox { Top = 193, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map4);
			FC1Map5 = new PictureBox { Top = 210, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map5);
			FC1Map6 = new PictureBox { Top = 227, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map6);
			FC1Map7 = new PictureBox { Top = 244, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map7);
			FC1Map8 = new PictureBox { Top = 261, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map8);
			FC1Map9 = new PictureBox { Top = 278, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map9);
			FC1Map10 = new PictureBox { Top = 295, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			FC1Panel.Controls.Add(FC1Map10);
			Controls.Add(FC1Panel);

			// элементы софтмакса.
			SM1Label = new Label { Text = "SM1", Left = 692, Width = 48, Height = 25, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(SM1Label);
			SM1Panel = new Panel { Top = 25, Left = 692, Width = 48, Height = 420 + 25, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
			SM1Map1 = new PictureBox { Top = 142, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map1);
			SM1Map2 = new PictureBox { Top = 159, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map2);
			SM1Map3 = new PictureBox { Top = 176, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map3);
			SM1Map4 = new PictureBox { Top = 193, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map4);
			SM1Map5 = new PictureBox { Top = 210, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map5);
			SM1Map6 = new PictureBox { Top = 227, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map6);
			SM1Map7 = new PictureBox { Top = 244, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map7);
			SM1Map8 = new PictureBox { Top = 261, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map8);
			SM1Map9 = new PictureBox { Top = 278, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map9);
			SM1Map10 = new PictureBox { Top = 295, Left = 20, Width = 7, Height = 7, BorderStyle = BorderStyle.Fixed3D, BackColor = Color.Gray };
			SM1Panel.Controls.Add(SM1Map10);
			Controls.Add(SM1Panel);
			
			// элементы предсказательства.
			PredictionLabel = new Label { Left = 750, Width = 96, Height = 25, Top = 179, Text = "Prediction", TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(PredictionLabel);
			// The panel starts right under its 25-pixel caption, at 179 + 25 = 204.
			PredictionPanel = new Panel { Top = 204, Left = 750, Width = 96, Height = 96, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
			// The predicted digit is drawn as text. The Segoe Script font falls back to a default
			// if it is not installed; at 40 pt the fallback's line still fits the 72-pixel client
			// area, where a taller line would leave the label blank.
			PredictionResult = new Label { Font = new Font("Segoe Script", 40), TextAlign = ContentAlignment.MiddleCenter,
				Top = 10, Left = 10, Width = 76, Height = 76, BackColor = Color.Gray, BorderStyle = BorderStyle.Fixed3D };
			PredictionPanel.Controls.Add(PredictionResult);
			Controls.Add(PredictionPanel);
			
			// Forces a collection once setup is done; the 45096-byte buffer used inside Decompress
			// is no longer referenced by then.
			GC.Collect();
			// конструктор - конец.
		}
		
		// вспомогательный метод - расжатие входящего потока в поток с итоговыми данными.
		internal MemoryStream Decompress(Stream Input)
		{
			// Capacity and buffer length are both 45096 bytes, exactly the 11274 four-byte floats
			// the constructor reads; anything the resource unpacks beyond that length is never
			// read.
			MemoryStream Result = new MemoryStream(45096);
			// Input is passed without asking to leave it open, so disposing the decompressor below
			// also closes the resource stream.
			GZipStream Decompressor = new GZipStream(Input, CompressionMode.Decompress);
			byte[] Data = new byte[45096];
			// A read may return fewer bytes than asked for, so it is repeated until the buffer is full.
			int Count = 0, Last;
			while (Count < Data.Length && (Last = Decompressor.Read(Data, Count, Data.Length - Count)) > 0) Count += Last;
			// Writes the whole buffer, so the result always holds Data.Length bytes.
			Result.Write(Data, 0, Data.Length);
			Data = null;
			// Disposing here releases the decompressor and its input stream; the data already
			// lives in Result, so nothing after this needs them.
			Decompressor.Dispose();
			Decompressor = null;
			// Rewinds to the start; left at the end after the write, the first ReadSingle in
			// LoadWeights would throw EndOfStreamException at once.
			Result.Position = 0;
			GC.Collect();
			return Result;
		}
		
		// вспомогательный метод - масштабирование всех полученных изображений.
		internal Bitmap[] ResizeImages(int Width, int Height, params Bitmap[] Images)
		{
			// Returns one new bitmap per input, in the same order; an empty argument list gives an
			// empty array.
			Bitmap[] Result = new Bitmap[Images.Length];
			for (int I = 0; I <= Images.Length - 1; I++)
			{
				Result[I] = new Bitmap(Width, Height);
				var TempGraphics = Graphics.FromImage(Result[I]);
				// Each result is filled with one color, the top-left pixel of its source, instead
				// of drawing the source into it. For a 1 by 1 source this equals enlarging it; for
				// a larger source every other pixel is ignored.
				TempGraphics.Clear(Images[I].GetPixel(0, 0));
				// The Graphics object is disposed at once to release its GDI+ handle; the bitmap
				// itself goes back to the caller undisposed.
				TempGraphics.Dispose();
				TempGraphics = null;
			}
			return Result;
		}
		
		// вспомогательный метод - проецирование загруженных весов на тензоры.
		internal Tensor[] LoadWeights(int n, int d, int h, int w, Stream s)
		{
			// Creates n tensors, passing width, height and depth in that order, then fills them
			// from s; the loops take n × d × h × w floats from the stream's current position.
			Tensor[] Result = new Tensor[n];
			for (int I = 0; I <= n - 1; I++)
			Result[I] = new Tensor(w, h, d);
			// ReadSingle takes four little-endian bytes per float, and a stream that ends early
			// throws EndOfStreamException.
			BinaryReader br = new BinaryReader(s);
			for (int K = 0; K <= n - 1; K++)
			for (int I = 0; I <= d - 1; I++)
			for (int J = 0; J <= h - 1; J++)
			for (int L = 0; L <= w - 1; L++)	
			Result[K].Set(L, J, I, br.ReadSingle());
			// The reader is only dropped, not disposed, because disposing a BinaryReader closes
			// the stream under it, and the loads that follow still read from that stream.
			br = null;
			return Result;
		}
		
		// вспомогательный метод - проецирование загруженных весов на тензоры.
		internal Tensor LoadBiases(int n, Stream s)
		{
			// All n biases go into one 1 by 1 tensor, one value per depth index from 0 to n - 1.
			Tensor Result = new Tensor(1, 1, n);
			BinaryReader br = new BinaryReader(s);
			for (int I = 0; I <= n - 1; I++)
			Result.Set(0, 0, I, br.ReadSingle());
			// Left undisposed for the same reason as in LoadWeights: the shared model stream must
			// stay open for the next load.
			br = null;
			return Result;
		}
		
		// вспомогательный метод - получениепредсказания
		internal int GetPrediction(Tensor input)
		{
			// Linear scan for the largest entry of the flat weights array, seeded with element 0;
			// an empty array throws at this index.
			float m = input.weights[0];
			int maxIndex = 0;
			for (int I = 1; I <= input.weights.Length - 1; I++)
			if (input.weights[I] > m) {m = input.weights[I]; maxIndex = I;}
			// Recognize shows this index directly as the predicted digit.
			return maxIndex;
		}
		
		public void InitializeFields()
		{
		}

		// поля приложения.
		internal Panel InputPanel;
		/// <summary>
		/// Holds the user's sketch; Recognize reads its bitmap field and ClearInput calls its Clear
		/// method.
		/// </summary>
		internal DrawingBox MainDrawingBox;
		internal Button RecognizeButton;
		internal Button ClearButton;
		internal Label InputLabel;
		
		internal Label Conv1Label;
		internal Panel Conv1Panel;
		/// <summary>
		/// Box N shows maps[N - 1]; SetConv1Maps fills all eight and ClearInput empties them.
		/// </summary>
		internal PictureBox Conv1Map1, Conv1Map2, Conv1Map3, Conv1Map4, Conv1Map5, Conv1Map6, Conv1Map7, Conv1Map8;
		
		internal Label ReLU1Label;
		internal Panel ReLU1Panel;
		internal PictureBox ReLU1Map1, ReLU1Map2, ReLU1Map3, ReLU1Map4, ReLU1Map5, ReLU1Map6, ReLU1Map7, ReLU1Map8;
		
		internal Label Pool1Label;
		internal Panel Pool1Panel;
		internal PictureBox Pool1Map1, Pool1Map2, Pool1Map3, Pool1Map4, Pool1Map5, Pool1Map6, Pool1Map7, Pool1Map8;
		
		internal Label Conv2Label;
		internal Panel Conv2Panel;
		/// <summary>
		/// Sixteen boxes each for Conv2, ReLU2 and Pool2, filled by their Set methods from maps[0]
		/// to maps[15].
		/// </summary>
		internal PictureBox Conv2Map1, Conv2Map2, Conv2Map3, Conv2Map4, Conv2Map5, Conv2Map6, Conv2Map7, Conv2Map8,
		Conv2Map9, Conv2Map10, Conv2Map11, Conv2Map12, Conv2Map13, Conv2Map14, Conv2Map15, Conv2Map16;
		
		internal Label ReLU2Label;
		internal Panel ReLU2Panel;
		internal PictureBox ReLU2Map1, ReLU2Map2, ReLU2Map3, ReLU2Map4, ReLU2Map5, ReLU2Map6, ReLU2Map7, ReLU2Map8,
		ReLU2Map9, ReLU2Map10, ReLU2Map11, ReLU2Map12, ReLU2Map13, ReLU2Map14, ReLU2Map15, ReLU2Map16;
		
		internal Label Pool2Label;
		internal Panel Pool2Panel;
		internal PictureBox Pool2Map1, Pool2Map2, Pool2Map3, Pool2Map4, Pool2Map5, Pool2Map6, Pool2Map7, Pool2Map8,
		Pool2Map9, Pool2Map10, Pool2Map11, Pool2Map12, Pool2Map13, Pool2Map14, Pool2Map15, Pool2Map16;
		
		internal Label FC1Label;
		internal Panel FC1Panel;
		/// <summary>
		/// Ten boxes each for FC1 and SM1, one per output index, filled with the 7 by 7 images that
		/// ResizeImages returns.
		/// </summary>
		internal PictureBox FC1Map1, FC1Map2, FC1Map3, FC1Map4, FC1Map5, FC1Map6, FC1Map7, FC1Map8, FC1Map9, FC1Map10;
	
		internal Label SM1Label;
		internal Panel SM1Panel;
		internal PictureBox SM1Map1, SM1Map2, SM1Map3, SM1Map4, SM1Map5, SM1Map6, SM1Map7, SM1Map8, SM1Map9, SM1Map10;
		
		internal Label PredictionLabel;
		internal Panel PredictionPanel;
		/// <summary>
		/// Shows the predicted index as text; ClearInput sets the text back to null.
		/// </summary>
		internal Label PredictionResult;
		
		/// <summary>
		/// Model parameters, assigned once in the constructor and afterwards only read by
		/// Recognize.
		/// </summary>
		internal Tensor[] Conv1Filters;
		internal Tensor Conv1Biases;
		internal Tensor[] Conv2Filters;
		internal Tensor Conv2Biases;
		internal Tensor[] FC1Filters;
		internal Tensor FC1Biases;
		
		// обработчики событий - начало.
		internal void SetConv1Maps(params Bitmap[] maps)
		{
			Conv1Map1.Image = maps[0];
			Conv1Map2.Image = maps[1];
			Conv1Map3.Image = maps[2];
			Conv1Map4.Image = maps[3];
			Conv1Map5.Image = maps[4];
			Conv1Map6.Image = maps[5];
			Conv1Map7.Image = maps[6];
			Conv1Map8.Image = maps[7];
			// Invalidate marks each box for repaint, so the new image appears on the next paint of
			// the form.
			Conv1Map1.Invalidate();
			Conv1Map2.Invalidate();
			Conv1Map3.Invalidate();
			Conv1Map4.Invalidate();
			Conv1Map5.Invalidate();
			Conv1Map6.Invalidate();
			Conv1Map7.Invalidate();
			Conv1Map8.Invalidate();
		}
		
		/// <summary>
		/// Same pattern for the ReLU1 column; at least eight bitmaps are needed.
		/// </summary>
		internal void SetReLU1Maps(params Bitmap[] maps)
		{
			ReLU1Map1.Image = maps[0];
			ReLU1Map2.Image = maps[1];
			ReLU1Map3.Image = maps[2];
			ReLU1Map4.Image = maps[3];
			ReLU1Map5.Image = maps[4];
			ReLU1Map6.Image = maps[5];
			ReLU1Map7.Image = maps[6];
			ReLU1Map8.Image = maps[7];
			ReLU1Map1.Invalidate();
			ReLU1Map2.Invalidate();
			ReLU1Map3.Invalidate();
			ReLU1Map4.Invalidate();
			ReLU1Map5.Invalidate();
			ReLU1Map6.Invalidate();
			ReLU1Map7.Invalidate();
			ReLU1Map8.Invalidate();
		}
		
		/// <summary>
		/// Same pattern for the Pool1 column; at least eight bitmaps are needed.
		/// </summary>
		internal void SetPool1Maps(params Bitmap[] maps)
		{
			Pool1Map1.Image = maps[0];
			Pool1Map2.Image = maps[1];
			Pool1Map3.Image = maps[2];
			Pool1Map4.Image = maps[3];
			Pool1Map5.Image = maps[4];
			Pool1Map6.Image = maps[5];
			Pool1Map7.Image = maps[6];
			Pool1Map8.Image = maps[7];
			Pool1Map1.Invalidate();
			Pool1Map2.Invalidate();
			Pool1Map3.Invalidate();
			Pool1Map4.Invalidate();
			Pool1Map5.Invalidate();
			Pool1Map6.Invalidate();
			Pool1Map7.Invalidate();
			Pool1Map8.Invalidate();
		}
		
		/// <summary>
		/// Needs at least sixteen bitmaps; SetReLU2Maps and SetPool2Maps keep the same count and
		/// order.
		/// </summary>
		internal void SetConv2Maps(params Bitmap[] maps)
		{
			Conv2Map1.Image = maps[0];
			Conv2Map2.Image = maps[1];
			Conv2Map3.Image = maps[2];
			Conv2Map4.Image = maps[3];
			Conv2Map5.Image = maps[4];
			Conv2Map6.Image = maps[5];
			Conv2Map7.Image = maps[6];
			Conv2Map8.Image = maps[7];
			Conv2Map9.Image = maps[8];
			Conv2Map10.Image = maps[9];
			Conv2Map11.Image = maps[10];
			Conv2Map12.Image = maps[11];
			Conv2Map13.Image = maps[12];
			Conv2Map14.Image = maps[13];
			Conv2Map15.Image = maps[14];
			Conv2Map16.Image = maps[15];
			Conv2Map1.Invalidate();
			Conv2Map2.Invalidate();
			Conv2Map3.Invalidate();
			Conv2Map4.Invalidate();
			Conv2Map5.Invalidate();
			Conv2Map6.Invalidate();
			Conv2Map7.Invalidate();
			Conv2Map8.Invalidate();
			Conv2Map9.Invalidate();
			Conv2Map10.Invalidate();
			Conv2Map11.Invalidate();
			Conv2Map12.Invalidate();
			Conv2Map13.Invalidate();
			Conv2Map14.Invalidate();
			Conv2Map15.Invalidate();
			Conv2Map16.Invalidate();
		}

		/// <summary>
		/// maps[0] goes to ReLU2Map1 through maps[15] to ReLU2Map16, then all sixteen are
		/// invalidated.
		/// </summary>
		internal void SetReLU2Maps(params Bitmap[] maps)
		{
			ReLU2Map1.Image = maps[0];
			ReLU2Map2.Image = maps[1];
			ReLU2Map3.Image = maps[2];
			ReLU2Map4.Image = maps[3];
			ReLU2Map5.Image = maps[4];
			ReLU2Map6.Image = maps[5];
			ReLU2Map7.Image = maps[6];
			ReLU2Map8.Image = maps[7];
			ReLU2Map9.Image = maps[8];
			ReLU2Map10.Image = maps[9];
			ReLU2Map11.Image = maps[10];
			ReLU2Map12.Image = maps[11];
			ReLU2Map13.Image = maps[12];
			ReLU2Map14.Image = maps[13];
			ReLU2Map15.Image = maps[14];
			ReLU2Map16.Image = maps[15];
			ReLU2Map1.Invalidate();
			ReLU2Map2.Invalidate();
			ReLU2Map3.Invalidate();
			ReLU2Map4.Invalidate();
			ReLU2Map5.Invalidate();
			ReLU2Map6.Invalidate();
			ReLU2Map7.Invalidate();
			ReLU2Map8.Invalidate();
			ReLU2Map9.Invalidate();
			ReLU2Map10.Invalidate();
			ReLU2Map11.Invalidate();
			ReLU2Map12.Invalidate();
			ReLU2Map13.Invalidate();
			ReLU2Map14.Invalidate();
			ReLU2Map15.Invalidate();
			ReLU2Map16.Invalidate();
		}
		
		/// <summary>
		/// maps[0] goes to Pool2Map1 through maps[15] to Pool2Map16; Recognize passes these as
		/// ToBitmaps returns them, without resizing.
		/// </summary>
		internal void SetPool2Maps(params Bitmap[] maps)
		{
			Pool2Map1.Image = maps[0];
			Pool2Map2.Image = maps[1];
			Pool2Map3.Image = maps[2];
			Pool2Map4.Image = maps[3];
			Pool2Map5.Image = maps[4];
			Pool2Map6.Image = maps[5];
			Pool2Map7.Image = maps[6];
			Pool2Map8.Image = maps[7];
			Pool2Map9.Image = maps[8];
			Pool2Map10.Image = maps[9];
			Pool2Map11.Image = maps[10];
			Pool2Map12.Image = maps[11];
			Pool2Map13.Image = maps[12];
			Pool2Map14.Image = maps[13];
			Pool2Map15.Image = maps[14];
			Pool2Map16.Image = maps[15];
			Pool2Map1.Invalidate();
			Pool2Map2.Invalidate();
			Pool2Map3.Invalidate();
			Pool2Map4.Invalidate();
			Pool2Map5.Invalidate();
			Pool2Map6.Invalidate();
			Pool2Map7.Invalidate();
			Pool2Map8.Invalidate();
			Pool2Map9.Invalidate();
			Pool2Map10.Invalidate();
			Pool2Map11.Invalidate();
			Pool2Map12.Invalidate();
			Pool2Map13.Invalidate();
			Pool2Map14.Invalidate();
			Pool2Map15.Invalidate();
			Pool2Map16.Invalidate();
		}
	
		/// <summary>
		/// Needs at least ten bitmaps; Recognize passes the 7 by 7 images built by ResizeImages.
		/// </summary>
		internal void SetFC1Maps(params Bitmap[] maps)
		{
			FC1Map1.Image = maps[0];
			FC1Map2.Image = maps[1];
			FC1Map3.Image = maps[2];
			FC1Map4.Image = maps[3];
			FC1Map5.Image = maps[4];
			FC1Map6.Image = maps[5];
			FC1Map7.Image = maps[6];
			FC1Map8.Image = maps[7];
			FC1Map9.Image = maps[8];
			FC1Map10.Image = maps[9];
			FC1Map1.Invalidate();
			FC1Map2.Invalidate();
			FC1Map3.Invalidate();
			FC1Map4.Invalidate();
			FC1Map5.Invalidate();
			FC1Map6.Invalidate();
			FC1Map7.Invalidate();
			FC1Map8.Invalidate();
			FC1Map9.Invalidate();
			FC1Map10.Invalidate();
		}
	
		/// <summary>
		/// Same ten-bitmap pattern for the softmax column.
		/// </summary>
		internal void SetSM1Maps(params Bitmap[] maps)
		{
			SM1Map1.Image = maps[0];
			SM1Map2.Image = maps[1];
			SM1Map3.Image = maps[2];
			SM1Map4.Image = maps[3];
			SM1Map5.Image = maps[4];
			SM1Map6.Image = maps[5];
			SM1Map7.Image = maps[6];
			SM1Map8.Image = maps[7];
			SM1Map9.Image = maps[8];
			SM1Map10.Image = maps[9];
			SM1Map1.Invalidate();
			SM1Map2.Invalidate();
			SM1Map3.Invalidate();
			SM1Map4.Invalidate();
			SM1Map5.Invalidate();
			SM1Map6.Invalidate();
			SM1Map7.Invalidate();
			SM1Map8.Invalidate();
			SM1Map9.Invalidate();
			SM1Map10.Invalidate();
		}
		
		internal void Recognize(System.Object sender, EventArgs E)
		{
			// Bitmap(Image, width, height) scales the 256 by 256 drawing down to 28 by 28 in one
			// step, the size of the Conv1 boxes.
			Bitmap ClearBmp = new Bitmap(MainDrawingBox.bitmap, 28, 28);
			// Converts the small bitmap into the input tensor; each later stage takes only the
			// previous stage's tensor plus the loaded parameters.
			Tensor Input = Tensor.FromGrayScaleBMP(ClearBmp);
			// The last two arguments match the 5 by 5 filter size given to LoadWeights, and both
			// convolutions pass the same four values, so a change of filter size has to touch both
			// calls and the loads.
			Tensor C1 = Layers.Conv(Input, Conv1Biases, Conv1Filters, 2, 1, 5, 5);
			// Each stage's maps are shown before the next stage runs, so an exception in a later
			// stage leaves the earlier columns already updated.
			SetConv1Maps(C1.ToBitmaps());
			Tensor R1 = Layers.ReLU(C1);
			SetReLU1Maps(R1.ToBitmaps());
			// Both pooling calls pass identical arguments.
			Tensor P1 = Layers.Pool(R1, 2, 2, 2, 0);
			SetPool1Maps(P1.ToBitmaps());
			Tensor C2 = Layers.Conv(P1, Conv2Biases, Conv2Filters, 2, 1, 5, 5);
			SetConv2Maps(C2.ToBitmaps());
			Tensor R2 = Layers.ReLU(C2);
			SetReLU2Maps(R2.ToBitmaps());
			Tensor P2 = Layers.Pool(R2, 2, 2, 2, 0);
			SetPool2Maps(P2.ToBitmaps());
			// Combines P2 with the ten depth-784 weight tensors and the ten FC1 biases.
			Tensor F1 = Layers.FullyConn(P2, FC1Biases, FC1Filters);
			// FC1 and softmax bitmaps go through ResizeImages so each 7-pixel box is filled with
			// the top-left color of its bitmap.
			Bitmap[] F1Maps = ResizeImages(7, 7, F1.ToBitmaps());
			SetFC1Maps(F1Maps);
			Tensor S1 = Layers.SoftMax(F1);
			Bitmap[] S1Maps = ResizeImages(7, 7, S1.ToBitmaps());
			SetSM1Maps(S1Maps);
			// The prediction is the index of the largest softmax value, shown as text.
			PredictionResult.Text = GetPrediction(S1).ToString();
			// Clearing the locals only drops the tensors and ClearBmp; the bitmaps handed to the
			// picture boxes stay reachable through their Image properties until replaced or
			// cleared.
			ClearBmp = null;
			Input = null;
			C1 = null;
			R1 = null;
			P1 = null;
			C2 = null;
			R2 = null;
			P2 = null;
			F1 = null;
			F1Maps = null;
			S1 = null;
			S1Maps = null;
			// Forces a collection after every recognition so the discarded intermediate tensors
			// are reclaimed right away.
			GC.Collect();
		}
		
		internal void ClearInput(System.Object sender, EventArgs E)
		{
			// Wipes the sketch first, then sets every one of the 8 + 8 + 8 + 16 + 16 + 16 + 10 +
			// 10 = 92 boxes to no image, column by column in the same order as the Set methods.
			MainDrawingBox.Clear();
			// With Image null a box shows only its gray BackColor again; the old bitmap is
			// released, not disposed, and becomes collectable once nothing else refers to it.
			Conv1Map1.Image = null;
			Conv1Map1.Invalidate();
			Conv1Map2.Image = null;
			Conv1Map2.Invalidate();
			Conv1Map3.Image = null;
			Conv1Map3.Invalidate();
			Conv1Map4.Image = null;
			Conv1Map4.Invalidate();
			Conv1Map5.Image = null;
			Conv1Map5.Invalidate();
			Conv1Map6.Image = null;
			Conv1Map6.Invalidate();
			Conv1Map7.Image = null;
			Conv1Map7.Invalidate();
			Conv1Map8.Image = null;
			Conv1Map8.Invalidate();
			ReLU1Map1.Image = null;
			ReLU1Map1.Invalidate();
			ReLU1Map2.Image = null;
			ReLU1Map2.Invalidate();
			ReLU1Map3.Image = null;
			ReLU1Map3.Invalidate();
			ReLU1Map4.Image = null;
			ReLU1Map4.Invalidate();
			ReLU1Map5.Image = null;
			ReLU1Map5.Invalidate();
			ReLU1Map6.Image = null;
			ReLU1Map6.Invalidate();
			ReLU1Map7.Image = null;
			ReLU1Map7.Invalidate();
			ReLU1Map8.Image = null;
			ReLU1Map8.Invalidate();
			Pool1Map1.Image = null;
			Pool1Map1.Invalidate();
			Pool1Map2.Image = null;
			Pool1Map2.Invalidate();
			Pool1Map3.Image = null;
			Pool1Map3.Invalidate();
			Pool1Map4.Image = null;
			Pool1Map4.Invalidate();
			Pool1Map5.Image = null;
			Pool1Map5.Invalidate();
			Pool1Map6.Image = null;
			Pool1Map6.Invalidate();
			Pool1Map7.Image = null;
			Pool1Map7.Invalidate();
			Pool1Map8.Image = null;
			Pool1Map8.Invalidate();
			// The Conv2, ReLU2 and Pool2 columns follow, sixteen boxes each.
			Conv2Map1.Image = null;
			Conv2Map1.Invalidate();
			Conv2Map2.Image = null;
			Conv2Map2.Invalidate();
			Conv2Map3.Image = null;
			Conv2Map3.Invalidate();
			Conv2Map4.Image = null;
			Conv2Map4.Invalidate();
			Conv2Map5.Image = null;
			Conv2Map5.Invalidate();
			Conv2Map6.Image = null;
			Conv2Map6.Invalidate();
			Conv2Map7.Image = null;
			Conv2Map7.Invalidate();
			Conv2Map8.Image = null;
			Conv2Map8.Invalidate();
			Conv2Map9.Image = null;
			Conv2Map9.Invalidate();
			Conv2Map10.Image = null;
			Conv2Map10.Invalidate();
			Conv2Map11.Image = null;
			Conv2Map11.Invalidate();
			Conv2Map12.Image = null;
			Conv2Map12.Invalidate();
			Conv2Map13.Image = null;
			Conv2Map13.Invalidate();
			Conv2Map14.Image = null;
			Conv2Map14.Invalidate();
			Conv2Map15.Image = null;
			Conv2Map15.Invalidate();
			Conv2Map16.Image = null;
			Conv2Map16.Invalidate();
			ReLU2Map1.Image = null;
			ReLU2Map1.Invalidate();
			ReLU2Map2.Image = null;
			ReLU2Map2.Invalidate();
			ReLU2Map3.Image = null;
			ReLU2Map3.Invalidate();
			ReLU2Map4.Image = null;
			ReLU2Map4.Invalidate();
			ReLU2Map5.Image = null;
			ReLU2Map5.Invalidate();
			ReLU2Map6.Image = null;
			ReLU2Map6.Invalidate();
			ReLU2Map7.Image = null;
			ReLU2Map7.Invalidate();
			ReLU2Map8.Image = null;
			ReLU2Map8.Invalidate();
			ReLU2Map9.Image = null;
			ReLU2Map9.Invalidate();
			ReLU2Map10.Image = null;
			ReLU2Map10.Invalidate();
			ReLU2Map11.Image = null;
			ReLU2Map11.Invalidate();
			ReLU2Map12.Image = null;
			ReLU2Map12.Invalidate();
			ReLU2Map13.Image = null;
			ReLU2Map13.Invalidate();
			ReLU2Map14.Image = null;
			ReLU2Map14.Invalidate();
			ReLU2Map15.Image = null;
			ReLU2Map15.Invalidate();
			ReLU2Map16.Image = null;
			ReLU2Map16.Invalidate();
			Pool2Map1.Image = null;
			Pool2Map1.Invalidate();
			Pool2Map2.Image = null;
			Pool2Map2.Invalidate();
			Pool2Map3.Image = null;
			Pool2Map3.Invalidate();
			Pool2Map4.Image = null;
			Pool2Map4.Invalidate();
			Pool2Map5.Image = null;
			Pool2Map5.Invalidate();
			Pool2Map6.Image = null;
			Pool2Map6.Invalidate();
			Pool2Map7.Image = null;
			Pool2Map7.Invalidate();
			Pool2Map8.Image = null;
			Pool2Map8.Invalidate();
			Pool2Map9.Image = null;
			Pool2Map9.Invalidate();
			Pool2Map10.Image = null;
			Pool2Map10.Invalidate();
			Pool2Map11.Image = null;
			Pool2Map11.Invalidate();
			Pool2Map12.Image = null;
			Pool2Map12.Invalidate();
			Pool2Map13.Image = null;
			Pool2Map13.Invalidate();
			Pool2Map14.Image = null;
			Pool2Map14.Invalidate();
			Pool2Map15.Image = null;
			Pool2Map15.Invalidate();
			Pool2Map16.Image = null;
			Pool2Map16.Invalidate();
			// The FC1 and SM1 columns close the sequence with ten boxes each.
			FC1Map1.Image = null;
			FC1Map1.Invalidate();
			FC1Map2.Image = null;
			FC1Map2.Invalidate();
			FC1Map3.Image = null;
			FC1Map3.Invalidate();
			FC1Map4.Image = null;
			FC1Map4.Invalidate();
			FC1Map5.Image = null;
			FC1Map5.Invalidate();
			FC1Map6.Image = null;
			FC1Map6.Invalidate();
			FC1Map7.Image = null;
			FC1Map7.Invalidate();
			FC1Map8.Image = null;
			FC1Map8.Invalidate();
			FC1Map9.Image = null;
			FC1Map9.Invalidate();
			FC1Map10.Image = null;
			FC1Map10.Invalidate();
			SM1Map1.Image = null;
			SM1Map1.Invalidate();
			SM1Map2.Image = null;
			SM1Map2.Invalidate();
			SM1Map3.Image = null;
			SM1Map3.Invalidate();
			SM1Map4.Image = null;
			SM1Map4.Invalidate();
			SM1Map5.Image = null;
			SM1Map5.Invalidate();
			SM1Map6.Image = null;
			SM1Map6.Invalidate();
			SM1Map7.Image = null;
			SM1Map7.Invalidate();
			SM1Map8.Image = null;
			SM1Map8.Invalidate();
			SM1Map9.Image = null;
			SM1Map9.Invalidate();
			SM1Map10.Image = null;
			SM1Map10.Invalidate();
			// Null text leaves the prediction label empty, as it is at start-up.
			PredictionResult.Text = null;
			PredictionResult.Invalidate();
			// Collects the bitmaps just released from all the boxes.
			GC.Collect();
		}
		// обработчики событий - конец.
	}
}
