/*
 * Drives the runtime's console reader and writer, its sets and its file types directly.
 * CurrentIOSystem, __CONFIG__ and the console streams are static state shared by every test, hence
 * the attribute that turns off parallel runs across the assembly.
 */
using System;
using System.IO;
using PABCSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MnistNet.Tests
{
	public class RuntimeTests
	{
		static IOStandardSystem StartRuntime()
		{
			Program.InitializeRuntime();
			var io = (IOStandardSystem)PABCSystem.PABCSystem.CurrentIOSystem;
			io.ResetState();
			return io;
		}

		[Fact]
		public void ConsoleInputReadsLexemesLinesAndRejectsABadBool()
		{
			var io = StartRuntime();
			Program.InitializeRuntime();
			// TRUE reads as true. readln then drops the rest of line one, the string read takes
			// all of "hello", and "maybe" fails as a bool.
			Console.SetIn(new StringReader("12 3.5 TRUE\nhello\n maybe\n"));
			int i = 0; double d = 0; bool b = false; string s = null;
			io.read(ref i);
			io.read(ref d);
			io.read(ref b);
			io.readln();
			io.read(ref s);
			Assert.Equal(12, i);
			Assert.Equal(3.5, d);
			Assert.True(b);
			Assert.Equal("hello", s);
			Assert.Throws<FormatException>(() => io.read(ref b));

			// Hosted in the editor, a one-character line stops at its line end too.
			PABCSystem.PABCSystem.__CONFIG__["WDE"] = true;
			// finally removes the WDE key even if the read throws, so later tests run without it.
			try
			{
				Console.SetIn(new StringReader("x\nnext\n"));
				io.ResetState();
				io.read(ref s);
			}
			finally { PABCSystem.PABCSystem.__CONFIG__.Remove("WDE"); }
			Assert.Equal("x", s);

			// The last line of the input may have no line end.
			Console.SetIn(new StringReader("last"));
			io.ResetState();
			// The read runs on a task with a 5-second wait, so a read stuck on the missing line
			// end fails the test instead of hanging it.
			Assert.True(System.Threading.Tasks.Task.Run(() => io.read(ref s)).Wait(5000));
			Assert.Equal("last", s);
		}

		[Fact]
		public void ConsoleOutputWritesArraysSetsRealsAndLines()
		{
			var io = StartRuntime();
			var output = new StringWriter();
			Console.SetOut(output);
			var vals = new byte[32];
			// 0x81 in byte 1 sets bits 0 and 7 of that byte, which are members 8 and 15. Arrays
			// print comma-separated and null prints as nil.
			vals[1] = 0x81;
			io.write(new[] { 1, 2, 3 });
			io.write(new TypedSet(vals));
			io.write(2.5);
			io.write((object)null);
			io.writeln();
			Assert.Equal("[1,2,3][8,15]2.5nil" + Environment.NewLine, output.ToString());
		}

		[Fact]
		public void TypedSetsFindConvertedElementsClipAndPrintInOrder()
		{
			StartRuntime();
			var vals = new byte[32];
			vals[1] = 0x81;
			var bits = new TypedSet(vals);
			Assert.True(bits.Contains((byte)8));
			Assert.True(bits.Contains(15));
			Assert.False(bits.Contains(9));

			var strings = new TypedSet(2);
			strings.elements.Add("abc", "abc");
			strings.elements.Add("abd", "abd");
			strings.elements.Add("a", "a");
			Assert.True(strings.Contains('a'));
			// Clip cuts each string to two characters, so abc and abd both become ab and merge.
			// Strings print quoted, numbers print sorted, and the range 2 to 5 keeps only 3.
			strings.Clip();
			Assert.Equal("['a','ab']", strings.ToString());

			var numbers = new TypedSet();
			numbers.elements.Add(7, 7);
			numbers.elements.Add(1, 1);
			numbers.elements.Add(3, 3);
			Assert.Equal("[1,3,7]", numbers.ToString());
			Assert.Equal("[3]", new TypedSet((byte)2, (byte)5, numbers).ToString());
			Assert.Equal("[]", new TypedSet().ToString());
		}

		[Fact]
		public void FileTypesKnowTheirElementSizeAndName()
		{
			StartRuntime();
			Assert.Equal(6, new TypedFile(typeof(int), 2).ElementSize);
			// bool 1, char 2 and double 8 are the managed sizes that RunTimeSizeOf returns for
			// primitives.
			Assert.Equal(1, new TypedFile(typeof(bool)).ElementSize);
			Assert.Equal(2, new TypedFile(typeof(char)).ElementSize);
			Assert.Equal(8, new TypedFile(typeof(double)).ElementSize);
			Assert.Equal("file of System.Int32", new TypedFile(typeof(int)).ToString());
			Assert.Equal("file", new BinaryFile().ToString());
		}
	}
}
