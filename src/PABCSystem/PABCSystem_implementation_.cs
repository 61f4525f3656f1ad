/*
 * Supplies the runtime's console input and output, sets and file descriptors. IOStandardSystem
 * reads the console with one character of lookahead held in peekedSymbol. Its numeric and boolean
 * reads convert a white-space-delimited token from read_lexem, and write formats through
 * StructuredObjectToString. TypedSet keeps its elements as Hashtable keys, can cut them to a
 * length or to inclusive bounds, and prints them as a bracketed list. The final static class
 * installs IOStandardSystem as PABCSystem.CurrentIOSystem at start-up, allocates a console on
 * first use, and holds the helpers these classes share.
 */
namespace PABCSystem {
using System;
public class IOStandardSystem : IOSystem
{
internal int state;
internal int peekedSymbol;
public void ResetState() { state = 0; }
public IOStandardSystem() { ResetState(); }
/// <summary>
/// peek reads one character and holds it in peekedSymbol with state 1. Later peeks return it until
/// read_symbol consumes it, so any number of peeks cost one Console.Read.
/// </summary>
public virtual int peek()
{
if (!PABCSystem_implementation______.PABCSystem_implementation______.console_alloc) PABCSystem_implementation______.PABCSystem_implementation______.AllocConsole();
if (state == 1) return peekedSymbol;
state = 1;
// Console.Read returns -1 at end of input; cast to char, that becomes Char.MaxValue, which is why
// the line readers stop on Char.MaxValue.
peekedSymbol = Console.Read();
return peekedSymbol;

}
public virtual char read_symbol()
{
if (!PABCSystem_implementation______.PABCSystem_implementation______.console_alloc) PABCSystem_implementation______.PABCSystem_implementation______.AllocConsole();
char result;
if (state == 1)
{
state = 0;
result = (char)peekedSymbol;
peekedSymbol = -1;
}
else result = (char)Console.Read();
return result;

}
public virtual void read(ref int x)
{
// Convert.ToInt32 parses with the thread culture; at end of input read_lexem returns an empty
// string and the conversion throws FormatException.
x = Convert.ToInt32(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem());
}
public virtual void read(ref double x)
{
// nfi fixes '.' as the decimal separator, so "3.5" parses whatever thread culture Initialization
// set from full_locale.
x = Convert.ToDouble(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem(),PABCSystem_implementation______.PABCSystem_implementation______.nfi);
}
public virtual void read(ref char x)
{
// Goes through CurrentIOSystem rather than this object, so whichever system is installed does the
// reading.
x = PABCSystem.CurrentIOSystem.read_symbol();
}
public virtual void read(ref string x)
{
// The WDE branch always consumes the first character but appends it only if it isn't a line end,
// so a line end left by an earlier read gives an empty string and is gone afterwards.
if (PABCSystem_implementation______.PABCSystem_implementation______.IsWDE())
{
System.Text.StringBuilder b = new System.Text.StringBuilder();
char c = read_symbol();
if (c != '\r' && c != '\n') { b.Append(c); c = (char)(peek()); }
while (true)
{
if (c == '\r' || c == '\n' || c == System.Char.MaxValue)
{
break;
}
c = read_symbol();
b.Append(c);
c = (char)(peek());
}
x = b.ToString();
}
else
{
// This branch stops at a carriage return or line feed without consuming it: for input "ab"
// followed by a line end, x is "ab" and the line end stays peeked for a later readln.
System.Text.StringBuilder b = new System.Text.StringBuilder();
char c = (char)(peek());
while (true)
{
if (c == '\r' || c == '\n' || c == System.Char.MaxValue)
{
break;
}
c = read_symbol();
if (c != '\r' && c != '\n') b.Append(c);
c = (char)(peek());
}
x = b.ToString();
}


}
public virtual void read(ref byte x)
{
x = Convert.ToByte(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem());
}
public virtual void read(ref sbyte x)
{
x = Convert.ToSByte(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem());
}
public virtual void read(ref short x)
{
x = Convert.ToInt16(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem());
}
public virtual void read(ref ushort x)
{
x = Convert.ToUInt16(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem());
}
public virtual void read(ref uint x)
{
x = Convert.ToUInt32(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem());
}
public virtual void read(ref long x)
{
x = Convert.ToInt64(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem());
}
public virtual void read(ref ulong x)
{
x = Convert.ToUInt64(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem());
}
public virtual void read(ref float x)
{
x = Convert.ToSingle(PABCSystem_implementation______.PABCSystem_implementation______.read_lexem(),PABCSystem_implementation______.PABCSystem_implementation______.nfi);
}
public virtual void read(ref bool x)
{
string result = PABCSystem_implementation______.PABCSystem_implementation______.read_lexem().ToLower();
// Case-insensitive: only "true" and "false" are accepted, and anything else throws
// FormatException.
if (result == "true") x = true;
else if (result == "false") x = false;
else throw new System.FormatException("Входная строка имела неверный формат");

}
/// <summary>
/// Discards everything up to and including the next line feed, or up to the end of input, so a
/// preceding carriage return goes too.
/// </summary>
public virtual void readln()
{
while (true)
{
char c = PABCSystem.CurrentIOSystem.read_symbol();
if (c == '\n' || c == System.Char.MaxValue) 
{
break;
}
}
}
public virtual void write(object obj)
{
if (!PABCSystem_implementation______.PABCSystem_implementation______.console_alloc) PABCSystem_implementation______.PABCSystem_implementation______.AllocConsole();
Console.Write(PABCSystem_implementation______.PABCSystem_implementation______.StructuredObjectToString(obj,0));

}
public virtual unsafe void write(void* p)
{
write(PABCSystem.PointerToString(p));
}
public virtual void writeln()
{
if (!PABCSystem_implementation______.PABCSystem_implementation______.console_alloc) PABCSystem_implementation______.PABCSystem_implementation______.AllocConsole();
Console.WriteLine();
// Also writes an empty line to the debug output.
System.Diagnostics.Debug.WriteLine("");

}
}
}
namespace PABCSystem {
using System;
public sealed class Text
{
internal System.IO.StreamWriter writer;
internal System.IO.StreamReader reader;
internal System.IO.FileInfo fileInfo;
public void Initialize() { }
public Text() { Initialize(); }
}
}
namespace PABCSystem {
using System;
public sealed class TypedSet : System.Collections.IEnumerable
{
/// <summary>
/// Each element is stored as both key and value; only the keys matter.
/// </summary>
internal System.Collections.Hashtable elements;
internal int len;
internal object low_bound;
internal object upper_bound;
public void Initialize() { }
public bool Contains(
object elem)
{
bool result;
// Enums are looked up as they are. Other integer types are turned into Int32 first, so a byte 5
// finds a stored int 5, and a char also matches its one-character string. elem must not be null,
// or GetType throws.
if (elem.GetType().IsEnum) {
result = elements[elem] != null;
}
else
{
elem = PABCSystem_implementation______.PABCSystem_implementation______.convert_elem(elem);
result = elements.ContainsKey(elem);
if (!result && elem is char) result = elements.ContainsKey(System.Convert.ToString(elem));
}
return result;

}
public TypedSet() { Initialize(); elements=new System.Collections.Hashtable(); }
public TypedSet(int len) { Initialize(); elements=new System.Collections.Hashtable(); this.len = len; }
public TypedSet(object low_bound, object upper_bound) { Initialize(); elements=new System.Collections.Hashtable(); this.low_bound = low_bound; this.upper_bound = upper_bound;}
public TypedSet(
byte[] vals)
 { Initialize(); elements=new System.Collections.Hashtable();
// Reads 32 bytes as 256 bits, highest bit first: vals[1] = 0x41 (64 + 1) adds elements 9 and 15.
for (int i = 0;i <= 31;i++)
{
if ((vals[i] & 128) == 128) elements.Add(i*8, i*8);
if ((vals[i] & 64) == 64) elements.Add(i*8 + 1, i*8 + 1);
if ((vals[i] & 32) == 32) elements.Add(i*8 + 2, i*8 + 2);
if ((vals[i] & 16) == 16) elements.Add(i*8 + 3, i*8 + 3);
if ((vals[i] & 8) == 8) elements.Add(i*8 + 4, i*8 + 4);
if ((vals[i] & 4) == 4) elements.Add(i*8 + 5, i*8 + 5);
if ((vals[i] & 2) == 2) elements.Add(i*8 + 6, i*8 + 6);
if ((vals[i] & 1) == 1) elements.Add(i*8 + 7, i*8 + 7);

} }
/// <summary>
/// Replaces every key with its string form cut to len characters. Keys that truncate to the same
/// string, for example "abc" and "abd" with len 2, become one element.
/// </summary>
public void Clip(
int len)
{
System.Collections.Hashtable nht = new System.Collections.Hashtable();
foreach (object key in elements.Keys)
{
string s = System.Convert.ToString(key);
if (s.Length > len)
{
string ss = s.Substring(0,len);
nht[ss] = ss;
}
else
nht[s] = s;
}
elements = nht;
}
public bool IsInDiapason(
object elem)
{
bool result;
// With either bound missing, or with a non-comparable element, everything counts as in range.
// Otherwise the bounds are converted to the element's type and compared inclusively, so bounds 'a'
// and 'z' admit 'q'. A bound outside that type's range, such as 300 for a byte, makes the
// conversion throw OverflowException.
if (low_bound != null && upper_bound != null && elem is System.IComparable)
{
switch (Type.GetTypeCode(elem.GetType()))
{
case TypeCode.Char:
{
if ((elem as IComparable).CompareTo(Convert.ToChar(low_bound)) >= 0 && (elem as IComparable).CompareTo(Convert.ToChar(upper_bound)) <= 0) result = true;
else result = false;
break;

}
case TypeCode.Int32:
{
if (!(elem is int)) elem = System.Convert.ToInt32(elem);
if ((elem as IComparable).CompareTo(Convert.ToInt32(low_bound)) >= 0 && (elem as IComparable).CompareTo(Convert.ToInt32(upper_bound)) <= 0) result = true;
else result = false;
break;

}
case TypeCode.Byte:
{
if ((elem as IComparable).CompareTo(Convert.ToByte(low_bound)) >= 0 && (elem as IComparable).CompareTo(Convert.ToByte(upper_bound)) <= 0) result = true;
else result = false;
break;

}
case TypeCode.SByte:
{
if ((elem as IComparable).CompareTo(Convert.ToSByte(low_bound)) >= 0 && (elem as IComparable).CompareTo(Convert.ToSByte(upper_bound)) <= 0) result = true;
else result = false;
break;

}
case TypeCode.Int16:
{
if ((elem as IComparable).CompareTo(Convert.ToInt16(low_bound)) >= 0 && (elem as IComparable).CompareTo(Convert.ToInt16(upper_bound)) <= 0) result = true;
else result = false;
break;

}
case TypeCode.UInt16:
{
if ((elem as IComparable).CompareTo(Convert.ToUInt16(low_bound)) >= 0 && (elem as IComparable).CompareTo(Convert.ToUInt16(upper_bound)) <= 0) result = true;
else result = false;
break;

}
case TypeCode.UInt32:
{
if ((elem as IComparable).CompareTo(Convert.ToUInt32(low_bound)) >= 0 && (elem as IComparable).CompareTo(Convert.ToUInt32(upper_bound)) <= 0) result = true;
else result = false;
break;

}
case TypeCode.Int64:
{
if ((elem as IComparable).CompareTo(Convert.ToInt64(low_bound)) >= 0 && (elem as IComparable).CompareTo(Convert.ToInt64(upper_bound)) <= 0) result = true;
else result = false;
break;

}
case TypeCode.UInt64:
{
if ((elem as IComparable).CompareTo(Convert.ToUInt64(low_bound)) >= 0 && (elem as IComparable).CompareTo(Convert.ToUInt64(upper_bound)) <= 0) result = true;
else result = false;
break;

}
// Enums compare by their Int32 values; any other type, such as string or double, is always in
// range.
default:
{
if (elem.GetType().IsEnum) 
{
if (Convert.ToInt32(elem).CompareTo(Convert.ToInt32(low_bound)) >= 0 &&
Convert.ToInt32(elem).CompareTo(Convert.ToInt32(upper_bound)) <= 0) result = true;
else result = false;
}
else result = true;
break;

}
}
}
else result = true;
return result;

}
public void Clip()
{
// A positive len wins: the set is clipped by length only and the bounds are ignored.
if (this.len > 0) this.Clip(this.len);
else
{
System.Collections.Hashtable nht = new System.Collections.Hashtable();
foreach (object key in elements.Keys)
{
if (this.IsInDiapason(key))
{
if (low_bound != null)
{
// With bounds set, kept keys are normalised to Int32 by convert_elem; without bounds they are kept
// as they are.
object converted = PABCSystem_implementation______.PABCSystem_implementation______.convert_elem(key);
nht.Add(converted,converted);
}
else nht.Add(key,key);
}
}
elements = nht;
}
}
[System.Diagnostics.DebuggerStepThrough]
public void AssignSetFrom(
TypedSet 
s)
{
// Clone copies the table, so later additions to or removals from s don't reach this set; Clip then
// applies this set's own len or bounds.
elements = s.elements.Clone() as System.Collections.Hashtable;
Clip();
}
public TypedSet(
TypedSet 
initValue)
 { Initialize(); elements=new System.Collections.Hashtable();AssignSetFrom(initValue);
// AssignSetFrom clips while len is still 0 and the bounds are null, so every element is copied
// unchanged; len is taken over only afterwards.
len = initValue.len;
 }
/// <summary>
/// Bounds are set before AssignSetFrom, so its clip drops elements outside them: bounds 1 and 5
/// with {0, 3, 7} leave {3}.
/// </summary>
public TypedSet(
object low_bound, object upper_bound, TypedSet 
initValue)
 { Initialize(); elements=new System.Collections.Hashtable();this.low_bound = low_bound; this.upper_bound = upper_bound;AssignSetFrom(initValue);
 }
public System.Collections.IEnumerator GetEnumerator()
{
// Hashtable key order is unspecified; ToString sorts where it can.
return elements.Keys.GetEnumerator();
}
public override string ToString()
{
bool first = true;
string res = "";
System.Collections.IEnumerator enm = this.GetEnumerator();
System.Collections.ArrayList keys = new System.Collections.ArrayList();
Type t = null;
bool written = false;
if (enm.MoveNext()) 
{
// Non-comparable elements are written straight away in enumeration order. Comparable ones are
// collected only while they share the type of the first one collected, so keys.Sort never compares
// mixed types. A comparable element of another type is written straight away too.
if (!(enm.Current is IComparable)) 
{
res = PABCSystem_implementation______.PABCSystem_implementation______.FormatStr(enm.Current);
written = true;
}
else 
{
 keys.Add(enm.Current);t = enm.Current.GetType();
}
}
while (enm.MoveNext()) 
{
if (!(enm.Current is IComparable)) 
{
string prefix = "";
if (written) prefix = res + ",";
else
prefix = "";
res = prefix + PABCSystem_implementation______.PABCSystem_implementation______.FormatStr(enm.Current);
written = true;
}
else 
{
bool typeChanged = false;
if (t != null) typeChanged = first &	t != enm.Current.GetType(); else typeChanged = false;
if (typeChanged) 
{
string prefix = "";
if (written) prefix = res + ","; else
prefix = "";
res = prefix + PABCSystem_implementation______.PABCSystem_implementation______.FormatStr(enm.Current);
written = true;
}
else 
{
t = enm.Current.GetType();keys.Add(enm.Current);
}
}
}
// Sorted keys follow whatever was written directly: enumerating 3, 'a', 1 writes 'a' first, then
// sorts 3 and 1, giving ['a',1,3]. An empty set gives [].
if (keys.Count >0)
{
keys.Sort();
// When nothing has been written yet, keys[0] starts the text and the loop begins at 1, so no
// leading comma appears.
int start = 1; if (!written)
{res = PABCSystem_implementation______.PABCSystem_implementation______.FormatStr(keys[0]);}
else start = 0;
for(int i = start; i <= keys.Count - 1;++i)
{
res = res + "," + PABCSystem_implementation______.PABCSystem_implementation______.FormatStr(keys[i]);
}
}
res = "[" + res + "]";
return res;

}
}
}
namespace PABCSystem {
using System;
public class AbstractBinaryFile
{
internal System.IO.FileInfo fileInfo;
internal System.IO.FileStream fileStream;
internal System.IO.BinaryReader reader;
internal System.IO.BinaryWriter writer;
public void Initialize() { }
public AbstractBinaryFile() { Initialize(); }
}
}
namespace PABCSystem {
using System;
public sealed class TypedFile : AbstractBinaryFile
{
public System.Type ElementType;
internal long ElementSize;
internal int[] offsets;
internal int offset;
public void Initialize3() { }
public TypedFile(
System.Type
 ElementType, int offs, params int[] 
offsets)
 { Initialize3();this.ElementType = ElementType;
// The element size comes from RunTimeSizeOf; a nonzero offs is added to it and kept in offset, so
// size 8 with offs 4 gives 12.
ElementSize = PABCSystem.RunTimeSizeOf(ElementType);
this.offsets = offsets;
if (offs != 0)
{
ElementSize = ElementSize + offs;
offset = offs;
}
 }
/// <summary>
/// This form leaves offset 0 and offsets null.
/// </summary>
public TypedFile(
System.Type
 ElementType)
 { Initialize3();this.ElementType = ElementType;
ElementSize = PABCSystem.RunTimeSizeOf(ElementType);
 }
protected internal TypedFile() { Initialize3(); }
public override string ToString()
{
return PABCSystem.Format("file of {0}",ElementType);
}
}
}
namespace PABCSystem {
using System;
public sealed class BinaryFile : AbstractBinaryFile
{
public void Initialize2() { }
public BinaryFile() { Initialize2(); }
public override string ToString()
{
return "file";
}
}
}
namespace PABCSystem_implementation______ {
using System;
using PABCSystem;
/// <summary>
/// Start and end of the runtime, and the helpers that console input and output and the typed sets
/// call.
/// </summary>
public static class PABCSystem_implementation______
{
public static bool console_alloc;
public static System.Globalization.NumberFormatInfo nfi;
[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
internal static extern bool kernel32_AllocConsole();
/// <summary>
/// Starts the runtime with the configuration that Program has put into __CONFIG__.
/// </summary>
public static void Initialization()
{
PABCSystem.CurrentIOSystem = new IOStandardSystem();
// Reals are read and written with this '.' separator, whatever the thread culture set below uses.
nfi = new System.Globalization.NumberFormatInfo();
nfi.NumberDecimalSeparator = ".";
// full_locale must already be in __CONFIG__; otherwise the cast gives null and the CultureInfo
// constructor throws.
System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo((string)PABCSystem.__CONFIG__["full_locale"]);
}
public static void Finalization()
{
// Flushes buffered console output before the process ends.
Console.Out.Flush();
}
/// <summary>
/// Only a program without a console of its own on Windows needs one allocated; elsewhere the
/// console is already there.
/// </summary>
public static void AllocConsole()
{
// Set before the call, so the allocation is attempted at most once, even when it is skipped or
// fails.
console_alloc = true;
if (!PABCSystem.IsConsoleApplication && Environment.OSVersion.Platform == PlatformID.Win32NT) kernel32_AllocConsole();
}
/// <summary>
/// Skips white space, then reads up to the next white space or the end of input.
/// </summary>
public static string read_lexem()
{
// peek caches its character, so peeking twice per loop still reads each character once; at end of
// input the result is an empty string.
IOSystem io = PABCSystem.CurrentIOSystem;
while (io.peek() != -1 && char.IsWhiteSpace((char)io.peek())) io.read_symbol();
System.Text.StringBuilder b = new System.Text.StringBuilder();
while (io.peek() != -1 && !char.IsWhiteSpace((char)io.peek())) b.Append(io.read_symbol());
return b.ToString();
}
/// <summary>
/// The web environment is marked by a "WDE" entry in the configuration.
/// </summary>
public static bool IsWDE()
{
return PABCSystem.__CONFIG__.ContainsKey("WDE");
}
/// <summary>
/// The text that write prints: nil for null, an array or collection as [a,b,c], a real with nfi,
/// anything else (a set too, which is no collection) by its own ToString.
/// </summary>
public static string StructuredObjectToString(
object o, int level)
{
// Strings aren't ICollection, so they print as they are; an int[] {1, 2} prints [1,2], and nested
// collections nest the brackets.
if (o == null) return "nil";
if (o is System.Collections.ICollection)
{
System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
foreach (object e in (System.Collections.ICollection)o) items.Add(StructuredObjectToString(e, level + 1));
return "[" + string.Join(",", items) + "]";
}
if (o is double || o is float) return ((IFormattable)o).ToString(null, nfi);
return o.ToString();
}
/// <summary>
/// An element's text inside a set's printout: a char or string in apostrophes.
/// </summary>
public static string FormatStr(
object o)
{
if (o is char || o is string) return "'" + o + "'";
return StructuredObjectToString(o, 0);
}
/// <summary>
/// Any integer type becomes Int32, the type that the set constructors store.
/// </summary>
public static object convert_elem(
object o)
{
// Values outside Int32, such as a long above 2147483647, make Convert.ToInt32 throw
// OverflowException.
if (o is byte || o is sbyte || o is short || o is ushort || o is uint || o is long || o is ulong) return Convert.ToInt32(o);
return o;
}
}
}
