// Stand-in for Unity's Java bridge (UnityEngine.AndroidJavaObject): the player's activity, whose
// moveTaskToBack sends the game to the background, as the scripts' OnApplicationPause sees it.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string ClassName;

        public AndroidJavaObject(string className) { ClassName = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName != "moveTaskToBack")
            {
                throw new NotSupportedException(ClassName + "." + methodName);
            }
            Engine.Print("Android. The game moved to the background.");
            Engine.Pause(true);
            return (T)(object)true;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject => (T)new AndroidJavaObject(ClassName + "." + fieldName);
    }
}
