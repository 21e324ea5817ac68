// Stand-in for the Twilio client that CodeProjectMyNotificationWithTwilioSmsJob calls (the only
// Twilio package served here, 8.2.0, has no such client) and for Twilio's SMS service, which
// can't be reached here: it writes each text that it would send to standard output.
using System;

namespace Twilio
{
    public class TwilioRestClient
    {
        /// <summary>
        /// The account is not checked: there is no service here to check it against.
        /// </summary>
        public TwilioRestClient(string accountSid, string authToken)
        {
        }

        /// <summary>
        /// sends one text from one number to another
        /// </summary>
        public void SendMessage(string from, string to, string body)
        {
            Console.WriteLine("SMS from {0} to {1}: {2}", from, to, body);
        }
    }
}
