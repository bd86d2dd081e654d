// Stand-in for the Java.Lang, Java.IO and Java.Util bindings the app calls (headless phone).
namespace Java.Lang
{
    public interface ICharSequence
    {
    }

    public class Object
    {
        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator string(Object value) => value?.ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value) { _value = value ?? ""; }

        public override string ToString() => _value;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path);
    }
}

namespace Java.Util
{
    /// <summary>
    /// Empty here, unlike Java's Locale, which carries a language, country and variant.
    /// </summary>
    public sealed class Locale : Java.Lang.Object
    {
    }
}
