/*
 * Wraps the decoded text from one channel read: a whole frame body from the TCP channel, or a raw
 * chunk from the serial port.
 */
using System;

namespace AlleRel.MessageEargs
{
    /// <summary>
    /// 通讯通道收到的文本
    /// </summary>
    public class EargsMessageReceives : EventArgs
    {
        public EargsMessageReceives(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
