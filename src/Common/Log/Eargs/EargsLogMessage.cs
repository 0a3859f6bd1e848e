/*
 * Log event arguments holding a level key and the formatted message text, set once in the
 * constructor and read through getters.
 */
using System;

namespace AlleRel.Common.Log.Eargs
{
    public class EargsLogMessage : System.EventArgs
    {
        private string key;
        private string message;
        public EargsLogMessage(string _key, string _msg)
        {
            key = _key;
            message = _msg;
        }

        //可以在doTrigger里面判断处理
        public string Key
        {
            get { return key; }
        }

        public string Message
        {
            get { return message; }
        }
    }
}
