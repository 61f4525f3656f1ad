/*
 * Checks the layer functions on small tensors whose results can be traced by hand, and checks that
 * the weight loader fills tensors in the layout that Conv and FullyConn index.
 */
using System.IO;
using Xunit;

namespace MnistNet.Tests
{
	public class LayersTests
	{
		static Tensor Filled(int w, int h, int d, float v)
		{
			var t = new Tensor(w, h, d);
			for (int i = 0; i < t.weights.Length; i++) t.weights[i] = v;
			return t;
		}

		// One weight at fx = 4, fy = 0 makes out(x, y) = bias + in(x + 2, y - 2), zero outside.
		[Fact]
		public void ConvKeepsTheSizeWithPadTwoAndReadsZeroOutside()
		{
			var input = new Tensor(4, 4, 1);
			for (int y = 0; y < 4; y++)
				for (int x = 0; x < 4; x++) input.Set(x, y, 0, 10 * y + x + 1);
			var filter = new Tensor(5, 5, 1);
			filter.Set(4, 0, 0, 1f);
			// With a 0.5 bias and padding 2 the output stays 4×4: out(0, 2) = 0.5 + in(2, 0) = 3.5
			// and out(1, 3) = 0.5 + in(3, 1) = 14.5, while the last two read outside the input and
			// give the bias alone.
			var output = Layers.Conv(input, Filled(1, 1, 1, 0.5f), new[] { filter }, 2, 1, 5, 5);
			Assert.Equal(4, output.Width);
			Assert.Equal(4, output.Height);
			Assert.Equal(3.5f, output.Get(0, 2, 0));
			Assert.Equal(14.5f, output.Get(1, 3, 0));
			Assert.Equal(0.5f, output.Get(2, 2, 0));
			Assert.Equal(0.5f, output.Get(0, 0, 0));
		}

		[Fact]
		public void PoolTakesTheWindowMaximumAndLeavesAPaddingWindowAtMinus99999()
		{
			var input = new Tensor(4, 4, 1);
			input.Set(1, 0, 0, 3f);
			input.Set(0, 1, 0, -2f);
			input.Set(3, 3, 0, 7f);
			// Window (0, 0) holds 3, -2 and two zeros, so it gives 3. With padding 2 the 1×1 input
			// below gives 2×2, and window (0, 0) covers no input cell.
			var pooled = Layers.Pool(input, 2, 2, 2, 0);
			Assert.Equal(2, pooled.Width);
			Assert.Equal(3f, pooled.Get(0, 0, 0));
			Assert.Equal(0f, pooled.Get(1, 0, 0));
			Assert.Equal(7f, pooled.Get(1, 1, 0));

			var padded = Layers.Pool(Filled(1, 1, 1, 5f), 2, 2, 2, 2);
			Assert.Equal(2, padded.Width);
			Assert.Equal(-99999f, padded.Get(0, 0, 0));
			Assert.Equal(5f, padded.Get(1, 1, 0));
		}

		[Fact]
		public void SoftMaxOfOneTwoThree()
		{
			var input = new Tensor(1, 1, 3);
			input.weights = new[] { 1f, 2f, 3f };
			var output = Layers.SoftMax(input);
			Assert.Equal(0.090, output.weights[0], 3);
			Assert.Equal(0.245, output.weights[1], 3);
			Assert.Equal(0.665, output.weights[2], 3);
		}

		// FC1's 784 weights are read from the file in the order of Pool2's own flat array.
		[Fact]
		public void WeightFileOrderMatchesConvFiltersAndPool2Layout()
		{
			var bytes = new MemoryStream();
			var writer = new BinaryWriter(bytes);
			for (int i = 0; i < 50; i++) writer.Write((float)i);
			// Flat index 277 is where pool2 below keeps its cell at x 3, y 2, depth 5, so
			// FullyConn returns 4 × 1 plus a zero bias.
			for (int i = 0; i < 784; i++) writer.Write(i == (7 * 2 + 3) * 16 + 5 ? 1f : 0f);
			bytes.Position = 0;
			// The form is built without running its constructor, so no window opens. Both loads
			// then read one stream in turn, with the conv filters first.
			var form = (MainForm)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainForm));
			var conv = form.LoadWeights(1, 2, 5, 5, bytes);
			var fc = form.LoadWeights(1, 784, 1, 1, bytes);
			// Float i holds the value i, so 36 = 25 per depth slice + 5 per row + x.
			Assert.Equal(25 + 2 * 5 + 1, conv[0].Get(1, 2, 1));

			var pool2 = new Tensor(7, 7, 16);
			pool2.Set(3, 2, 5, 4f);
			Assert.Equal(4f, Layers.FullyConn(pool2, new Tensor(1, 1, 1), fc).weights[0]);
		}
	}
}
