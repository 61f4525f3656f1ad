/*
 * Runs a neural network's forward pass on float tensors. Tensor keeps a width×height×depth grid in
 * one flat array and converts to and from grey bitmaps. The Layers methods each read a tensor and
 * return a new one, so layers chain by passing each result to the next. Conv packs its inputs into
 * ConvParams and a ConvWorker, then computes one filter per parallel call, and each call writes
 * only its own depth slice of one shared output.
 */
namespace MnistNet {
using System;
public sealed class Tensor
{
public void Initialize() { }
public Tensor(
int w, int h, int d)
 { Initialize();__Width = w;__Height = h;__Depth = d;
weights = new System.Single[w*h*d];
 }
public float Get(
int x, int y, int d)
{
// Depth varies fastest, then x, then y: with Width 4 and Depth 3, element (1, 2, 1) is at
// (4*2+1)*3+1 = 28. The caller must keep x, y and d inside the dimensions; only an index past the
// whole array throws.
return weights[(__Width * y + x) * __Depth + d];

}
public void Set(
int x, int y, int d, 
float 
v)
{
weights[(__Width * y + x) * __Depth + d] = v;

}
internal int __Width;
internal int __Height;
internal int __Depth;
internal float[] weights;
public int Width
{
get { return __Width; }
}
public int Height
{
get { return __Height; }
}
public int Depth
{
get { return __Depth; }
}
/// <summary>
/// A Width×Height×1 tensor of the bitmap's grey levels, 0 for black to 1 for white.
/// </summary>
public static Tensor FromGrayScaleBMP(
System.Drawing.Bitmap bmp)
{
Tensor res = new Tensor( bmp.Width, bmp.Height, 1);
for(int y = 0; y <= bmp.Height-1;++y)
for(int x = 0; x <= bmp.Width-1;++x)
res.Set(x, y, 0, bmp.GetPixel(x, y).GetBrightness());
return res;
}
/// <summary>
/// One Width×Height grey bitmap per depth slice, scaled from the whole tensor's minimum..maximum
/// to 0..255; a flat tensor gives black.
/// </summary>
public System.Drawing.Bitmap[] ToBitmaps()
{
// Reads weights[0], so the tensor must have at least one element.
float min = weights[0];
float max = weights[0];
foreach (float v in weights) { if (v < min) min = v; if (v > max) max = v; }
float scale = max > min ? 255f / (max - min) : 0f;
System.Drawing.Bitmap[] res = new System.Drawing.Bitmap[__Depth];
for(int d = 0; d <= __Depth-1;++d)
{
res[d] = new System.Drawing.Bitmap(__Width, __Height);
for(int y = 0; y <= __Height-1;++y)
for(int x = 0; x <= __Width-1;++x)
{
int g = Convert.ToInt32((Get(x, y, d) - min) * scale);
res[d].SetPixel(x, y, System.Drawing.Color.FromArgb(g, g, g));
}
}
return res;
}
protected internal Tensor() { Initialize(); }
}
}
namespace MnistNet {
using System;
public class ConvParams
{
public Tensor input;
public int Pad;
public Tensor[] Filters;
public Tensor Biases;
public void Initialize() { }
public ConvParams(
Tensor _input, 
int _Pad, 
Tensor[]
 _Filters, 
Tensor 
_Biases)
 { Initialize();input = _input;
Pad = _Pad;
Filters = _Filters;
Biases = _Biases;
 }
protected internal ConvParams() { Initialize(); }
}
}
namespace MnistNet {
using System;
public class ConvWorker
{
public ConvParams parameters;
public int OutputWidth;
public int OutputHeight;
public Tensor tempOutput;
public int inputWidth;
public int inputHeight;
/// <summary>
/// One step used along both x and y.
/// </summary>
public int xy_stride;
public void Initialize() { }
/// <summary>
/// Computes one output channel, writing only depth slice depth of tempOutput, so the parallel
/// calls never write the same element. Input positions outside the bounds contribute nothing, which
/// acts as zero padding. The filter depth must not exceed the input depth.
/// </summary>
public void ComputeFilterOutput(
int depth)
{
for(int y = 0; y <= this.OutputHeight-1;++y)
{
// Input row under the filter's top row; with Pad 2 and stride 1, output row 0 starts at -2, so the
// first two filter rows fall in the padding.
int yOrigin = -this.parameters.Pad + this.xy_stride * y;
Tensor thisFilter = this.parameters.Filters[depth];
for(int x = 0; x <= this.OutputWidth-1;++x)
{
int xOrigin = -this.parameters.Pad + this.xy_stride * x;
double sum = 0.0;
for(int fy = 0; fy <= thisFilter.__Height-1;++fy)
{
int yy = yOrigin + fy;
for(int fx = 0; fx <= thisFilter.__Width-1;++fx)
{
int xx = xOrigin + fx;
if (yy >= 0 && yy < this.inputHeight && xx >= 0 && xx < this.inputWidth)
{for(int fd = 0; fd <= thisFilter.__Depth-1;++fd)
{
// Same flat layout as Tensor.Get, applied to both tensors; only the first filter-depth channels of
// the input are read.
sum +=
 thisFilter.weights[(thisFilter.__Width * fy + fx) * thisFilter.__Depth + fd] * 
this.parameters.input.weights[(this.inputWidth * yy + xx) * this.parameters.input.__Depth + fd];}
}
}
}
// One bias per filter, taken from Biases' flat array at the filter's index.
sum = sum + this.parameters.Biases.weights[depth];
this.tempOutput.Set(x, y, depth, Convert.ToSingle(sum));
}
}
}
public ConvWorker() { Initialize(); }
}
}
namespace MnistNet {
using System;
using System.Collections.Concurrent;
using PABCSystem;
public static class Layers
{
public static Tensor ReLU(
Tensor 
input)
{
Tensor res = new Tensor( input.__Width, input.__Height, input.__Depth);
for(int i = 0; i <= input.weights.Length-1;++i)
{
float x = 
input.weights[i];
res.weights[i] = x > 0f ? x : 0f;
}
return res;
}
public static Tensor Conv(
Tensor 
input, Tensor Biases, 
Tensor[] 
Filters, int Pad, int Stride, int FilterHeight, int FilterWidth)
{
ConvParams parameters = new ConvParams( input,Pad,Filters,Biases);
ConvWorker Body_Context = new ConvWorker();
Body_Context.parameters = parameters;
// Output size = (W + 2*Pad - F)/Stride + 1, rounded down, so that every window lies inside the
// padded input. For example, 28 + 4 - 5 = 27, plus 1 gives 28. W = 5, F = 2, Stride 2 gives 2.5,
// which rounds down to 2.
Body_Context.OutputWidth = (int)Math.Floor((
 parameters.input.__Width + Body_Context.parameters.Pad * 2 - FilterWidth) * 1.0 / Stride + 1);
Body_Context.OutputHeight = (int)Math.Floor((
 parameters.input.__Height + Body_Context.parameters.Pad * 2 - FilterHeight) * 1.0 / Stride + 1);
int outputDepth = Body_Context.parameters.Filters.Length;
Body_Context.tempOutput = new Tensor( Body_Context.OutputWidth,Body_Context.OutputHeight,outputDepth);
Body_Context.inputWidth = Body_Context.parameters.input.__Width;
Body_Context.inputHeight = Body_Context.parameters.input.__Height;
Body_Context.xy_stride = Stride;
// Parallel.For returns only when every filter's slice is done, so the tensor is complete when
// returned. The loops use each filter's own width and height, while FilterWidth and FilterHeight
// only size the output, so they must match the filters.
System.Threading.Tasks.Parallel.For(0,outputDepth, new Action<int>(Body_Context.ComputeFilterOutput));
return Body_Context.tempOutput;
}
public static Tensor Pool(
Tensor 
input, 
int 
KernelWidth, int KernelHeight, 
int 
Stride, 
int 
Pad)
{
int outputWidth = (int)Math.Floor((
 input.__Width + Pad * 2 - KernelWidth) * 1.0 / Stride + 1);
int outputHeight = (int)Math.Floor((
 input.__Height + Pad * 2 - KernelHeight) * 1.0 / Stride + 1);
int outputDepth = input.Depth;
Tensor tempOutput = new Tensor( outputWidth,outputHeight,outputDepth);
for(int depth = 0; depth <= outputDepth-1;++depth)
{
for(int x = 0; x <= outputWidth-1;++x)
{
int xOrigin = -Pad + Stride * x;
for(int y = 0; y <= outputHeight-1;++y)
{
int yOrigin = -Pad + Stride * y;
// Padding cells are skipped rather than read as zero, so a window lying wholly in the padding
// writes -99999.
float maxValue = -99999;
for(int fx = 0; fx <= KernelWidth-1;++fx)
{
for(int fy = 0; fy <= KernelHeight-1;++fy)
{
int yy = yOrigin + fy;
int xx = xOrigin + fx;
if (yy >= 0 && yy < input.__Height && xx >= 0 && xx < input.__Width)
{
float v = 
input.Get(xx, yy, depth);
if (v > maxValue) maxValue = v;
}
}
}
tempOutput.Set(x, y, depth, maxValue);
}
}
}
return tempOutput;
}
public static Tensor FullyConn(
Tensor 
input, Tensor Biases, 
Tensor[] 
Filters)
{
int outputDepth = Filters.Length;
Tensor tempOutput = new Tensor( 1,1,outputDepth);
var neurons = input.weights;
// The input is read as one flat vector, so each filter needs at least this many weights, laid out
// in the input's order. The result is a 1×1×N tensor, one value per filter.
int l = input.Depth * input.Height * input.Width;
for(int depth = 0; depth <= outputDepth-1;++depth)
{
double v = 0.0;
var weights = Filters[depth].weights;
for(int i = 0; i <= l-1;++i)
{
v = v + neurons[i] * weights[i];
}
v = v + Biases.weights[depth];
tempOutput.weights[depth] = 
Convert.ToSingle(v); }
return tempOutput;
}
public static Tensor SoftMax(
Tensor 
input)
{
int l = input.Depth * input.Height * input.Width;
Tensor tempOutput = new Tensor( 1,1,l);
var neurons = input.weights;
// Subtracting the maximum keeps every exponent at or below 0, so Math.Exp stays at most 1 and
// can't overflow. Inputs 1, 2, 3 give e^-2, e^-1 and 1, summing to about 1.503, and outputs of
// about 0.090, 0.245 and 0.665.
float m = input.weights[0];
for(int i = 1; i <= neurons.Length - 1;++i)
{
if (neurons[i] > m) m = 
neurons[i];
}
var logits = new float[l];
double sum = 0.0;
for(int i = 0; i <= l-1;++i)
{
float c = 
Convert.ToSingle(Math.Exp(neurons[i] - m));
sum = sum + c;
logits[i] = c;
}
for(int i = 0; i <= l-1;++i)
{
logits[i] = 
logits[i] / Convert.ToSingle(sum);
tempOutput.weights[i] = 
logits[i]; }
return tempOutput;
}
}
}
namespace PABCExtensions_implementation______ {
using System;
public static class PABCExtensions_implementation______
{
/// <summary>
/// Starts this unit; it has nothing of its own to set up.
/// </summary>
public static void Initialization()
{
}
}
}
