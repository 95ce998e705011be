/*
 * Exception type for audio errors that can carry extra values alongside the message.
 */
using System;

namespace Mibevex.AudioIn
{
    public class AudioException : Exception
    {
        public object[] Infomation { get; private set; }

        public AudioException() : base() { }
        public AudioException(string message) : base(message) { }
        /// <summary>
        /// Extra arguments are kept in Infomation as passed.
        /// </summary>
        public AudioException(string message, params object[] infomation) : base(message)
        {
            Infomation = infomation;
        }
    }
}
