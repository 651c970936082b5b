/*
 * Stores typed key/value settings in one named Android SharedPreferences file, opened in private
 * mode, and serves as both user and secure preferences. Each getter and setter reopens that file
 * through the context rather than keeping it. Each setter edits it and commits synchronously. A
 * missing key reads as false, 0 or null, depending on the type.
 */
using System;
using Android.App;
using Android.Content;
using Splat;

namespace Pririrex.Preferences.Droid
{
    public class SharedPreferences : IUserPreferences, ISecurePreferences, IEnableLogger
    {
        /// <summary>
        /// Used only to open the preferences file on each call.
        /// </summary>
        private Android.Content.Context context;
        /// <summary>
        /// The name of the preferences file, so instances built with the same name share the same
        /// stored values.
        /// </summary>
        private String domain;

        public SharedPreferences(Android.Content.Context context, String domain)
        {
            this.context = context;
            this.domain = domain;
        }

        public bool GetBool(String key)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            return preferences.GetBoolean(key, false);
        }

        /// <summary>
        /// Stages the removal and then the new value in one editor, and Commit writes both before
        /// this method returns.
        /// </summary>
        public void SetBool(String key, bool value)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            var editor = preferences.Edit();
            editor.Remove(key);
            editor.PutBoolean(key, value);
            editor.Commit();
        }

        public double GetDouble(String key)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            // Stored as the long holding the double's bits; a missing key reads as 0.
            return BitConverter.Int64BitsToDouble(preferences.GetLong(key, 0));
        }

        public void SetDouble(String key, double value)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            var editor = preferences.Edit();
            editor.Remove(key);
            // The double's bits are kept in a long, so the value round-trips exactly.
            editor.PutLong(key, BitConverter.DoubleToInt64Bits(value));
            editor.Commit();
        }

        /// <summary>
        /// A missing key reads as 0.
        /// </summary>
        public float GetFloat(String key)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            return preferences.GetFloat(key, 0);
        }

        public void SetFloat(String key, float value)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            var editor = preferences.Edit();
            editor.Remove(key);
            editor.PutFloat(key, value);
            editor.Commit();
        }

        /// <summary>
        /// A missing key reads as 0.
        /// </summary>
        public Int32 GetInt(String key)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            return preferences.GetInt(key, 0);
        }

        public void SetInt(String key, int value)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            var editor = preferences.Edit();
            editor.Remove(key);
            editor.PutInt(key, value);
            editor.Commit();
        }

        /// <summary>
        /// Returns null for a missing key, so a caller cannot tell a missing key apart from one
        /// cleared by SetString with null.
        /// </summary>
        public String GetString(String key)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            return preferences.GetString(key, null);
        }

        public void SetString(String key, String value)
        {
            var preferences = context.GetSharedPreferences(domain, FileCreationMode.Private);
            var editor = preferences.Edit();
            // With a null value, this removal is the only staged change, so the key is deleted and
            // later reads return null.
            editor.Remove(key);

            if (value != null)
            {
                editor.PutString(key, value);
            }

            editor.Commit();
        }

        /// <summary>
        /// The passcode flag is ignored: after the warning, the value is stored exactly as the
        /// two-argument overload stores it, in the same private file.
        /// </summary>
        public void SetString(String key, String value, bool passcodeProtected)
        {
            this.Log().Warn("SharedPreferences has no support for passcode protected keys");
            SetString(key, value);
        }
    }
}
