using System;
using Windows.System;

namespace WelriVio.Utility
{
    /// <summary>
    /// Uses the App Model to launch phone, text, email or browser
    /// </summary>
    public class AppLauncher
    {
        /// <summary>
        /// Communication methods to be used with the CommMethodLaunch method
        /// </summary>
        public enum CommMethod
        {
            /// <summary>Make a phone call</summary>
            Phone,

            /// <summary>Open up e-mail application</summary>
            Email,

            /// <summary>Open up a web browser</summary>
            Www,

            /// <summary>Open a text message</summary>
            TextMessage,
        }
        /// <summary>
        /// This fuction allows the user to be redirected to other applications
        /// (Ex. Mail, Web browser)
        /// </summary>
        /// <param name="commMethod">Web Service type (Ex. Phone, Mail)</param>
        /// <param name="commValue">Value</param>
        public async static void CommMethodLaunch(CommMethod commMethod, string commValue)
        {
            // Async void, so callers cannot await or catch; every failure must be handled in the
            // catch below.
            try
            {
                switch (commMethod)
                {
                    case CommMethod.Phone:
                        await Launcher.LaunchUriAsync(new Uri("ms-call:" + commValue));
                        break;

                    case CommMethod.TextMessage:
                        await Launcher.LaunchUriAsync(new Uri("ms-chat:" + commValue));
                        break;

                    case CommMethod.Email:
                        if (!string.IsNullOrEmpty(commValue))
                        {
                            // Expected commValue = "To address followed by space separated Cc addresses"
                            var propArray = commValue.Split(new char[] { ' ' });
                            // With "a@x b@y c@z" this gives "mailto:a@x?cc=b@y;c@z;" with a
                            // trailing separator; with one address it gives "mailto:a@x?cc=".
                            string uriText = "mailto:" + propArray[0] + "?cc=";
                            for (int i = 1; i < propArray.Length; i++)
                            {
                                uriText += propArray[i] + ";";
                            }

                            // An empty or null address launches nothing.
                            await Launcher.LaunchUriAsync(new Uri(uriText));
                        }

                        break;

                    case CommMethod.Www:
                        // UriBuilder adds an http scheme when commValue has none, so "example.com"
                        // opens as a web address; a null value throws and is logged.
                        var uri = new UriBuilder(commValue).Uri;
                        await Launcher.LaunchUriAsync(uri);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The value is written to the log, so any phone number or address passed in ends
                // up there.
                Logger.Current?.Error(String.Format("CommMethod {0} with value {1} could not be launched", commMethod, commValue));
                Logger.Current?.HandleException(ExceptionType.NonFatal, ex);
            }
        }
    }
}
