// Stands in for Mono.Android's Java.Lang and Android.Runtime types (Android is not on these machines).
using System;

namespace Java.Lang
{
    public interface ICharSequence
    {
        int Length();

        char CharAt(int index);
    }

    /// <summary>
    /// Base of every Android object; plain .NET here, with no Java peer behind it.
    /// </summary>
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }

    public class String : Object, ICharSequence
    {
        private readonly string value;
        public String(string value) => this.value = value ?? "";
        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public override string ToString() => value;
    }

    public class Exception : System.Exception
    {
        public Exception(string message = null) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message = null) : base(message) { }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }

        public bool Conditional { get; set; }
    }

    /// <summary>
    /// Names the app's generated Resource class; the layout inflater finds the app's ids through it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) => FullName = fullName;

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Library ids never need rewriting here: one Resource class holds them all.
        /// </summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android
{
    /// <summary>
    /// android.R: the framework ids the app uses.
    /// </summary>
    public sealed partial class Resource
    {
        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
        }
    }
}
