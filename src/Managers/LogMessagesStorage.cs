/*
 * Appends every log message to one growing static text and, after each append, hands the whole
 * text to the single registered callback. Each entry is numbered and stamped with the UTC minute,
 * second and millisecond.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class LogMessagesStorage
    {
        static int _logMessageNumber;
        static string _text;
        static Action<string> _onUpdateAction;

        public static void OnUpdate(Action<string> onUpdateAction)
        {
            // Replaces any earlier callback, so only one listener is kept.
            _onUpdateAction = onUpdateAction;
        }
       
        public static void Log(string logMessage, string stackTrace, LogType type)
        {
            _logMessageNumber++;
            var dateTime = DateTime.UtcNow;
            // The first entry gets no leading newline. Later entries start on a new line, so the
            // third could read "\n3. msg - 14:5.120", since the time parts are not zero-padded.
            string messageLine = string.Format("{0}{1}. {2} - {3}:{4}.{5}", _logMessageNumber == 1 ? string.Empty : "\n", _logMessageNumber, logMessage, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
            _text += messageLine;

            if (type == LogType.Exception)
            {
                _text += stackTrace;
            }

            if (_onUpdateAction != null)
            {
                _onUpdateAction(_text);
            }
        }
    }
}
