/*
 * Stand-in for Unity's AndroidJavaObject and AndroidJavaClass (a plain device stand-in, no Java):
 * each call is recorded in AndroidJavaObject.Calls and logged. GetStatic<string> answers the field's
 * name; a call answering an object gets a new AndroidJavaObject named after the member.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Every call made, as "class.member(arguments)" (not Unity API: a record for tests).</summary>
        public static readonly List<string> Calls = new List<string>();
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args) { _className = className; }

        public override string ToString() => _className;

        public void Call(string methodName, params object[] args) => Record(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Answer<T>(Record(methodName, args));
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(Record(methodName, args));
        public T GetStatic<T>(string fieldName) => Answer<T>(Record(fieldName, null));

        private string Record(string member, object[] args)
        {
            string l_call = _className + "." + member + (args == null ? "" : "(" + string.Join(", ", args) + ")");
            Calls.Add(l_call);
            Debug.Log("Android: " + l_call);
            return member;
        }

        private static T Answer<T>(string member)
        {
            if (typeof(T) == typeof(string)) return (T)(object)member;
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(member) : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
