namespace PABCSystem {
/// <summary>
/// The console input that the runtime reads through: one character of lookahead (peek, -1 at the
/// end of input) and the next character (read_symbol).
/// </summary>
public interface IOSystem
{
int peek();
char read_symbol();
}
}
namespace PABCSystem {
using System;
/// <summary>
/// The runtime's global state and helpers. Program fills __CONFIG__ before the runtime starts, and
/// all console input goes through CurrentIOSystem.
/// </summary>
public static class PABCSystem
{
public static bool IsConsoleApplication;
public static System.Collections.Generic.Dictionary<string, object> __CONFIG__ = new System.Collections.Generic.Dictionary<string, object>();
public static IOSystem CurrentIOSystem;
public static unsafe string PointerToString(
void* p)
{
return new IntPtr(p).ToString("X");
}
/// <summary>
/// Bytes one value takes in a binary file: a primitive its managed size (bool 1, char 2), any other
/// struct its marshalled size.
/// </summary>
public static int RunTimeSizeOf(
Type t)
{
if (t.IsPrimitive) return Buffer.ByteLength(Array.CreateInstance(t, 1));
return System.Runtime.InteropServices.Marshal.SizeOf(t);
}
public static string Format(
string format, params object[] args)
{
return string.Format(format, args);
}
}
}
