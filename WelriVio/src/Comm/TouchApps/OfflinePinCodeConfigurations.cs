/*
 * Holds process-wide offline PIN settings: a minimum length, a complexity flag, and the constants
 * naming stored settings and lock or block states. ValidatePinCode checks a PIN against the
 * current static values. ResetPinCodeSettings clears the stored state, lock time and remaining
 * attempts through an ISettings store.
 */
using WelriVio.Utility;

using System;
using System.Text.RegularExpressions;

namespace WelriVio.Comm.TouchApps
{
    public static class OfflinePinCodeConfigurations
    {

        /// <summary>
        /// Defaults to 0, so until it is set any non-empty PIN meets the length rule.
        /// </summary>
        public static int PinCodeMinLength { get; set; }


        public static bool PinCodeIsComplex { get; set; } = false;

        /// <summary>
        /// The four lookaheads require at least one uppercase letter, one lowercase letter, one
        /// digit and one of the listed symbols anywhere in the PIN; length is checked separately. A
        /// match running past ten seconds throws RegexMatchTimeoutException.
        /// </summary>
        private static Regex _pinCodeComplexRegex = new Regex(pattern: "^(?=.*?[A-Z])(?=.*?[a-z])(?=.*?[0-9])(?=.*?[#?!@$%^.(){}:;<>,/~_+=|&*-])",
            options: RegexOptions.None,
            matchTimeout: TimeSpan.FromSeconds(seconds: 10));



        public const string PinCodeSettingsKey = "PinSettings";
        public const string PinCodeAttemptsKey = "Attempts";
        public const string PinCodeLockDurationKey = "LockDuration";
        public const string PinCodeFailBehaviorKey = "FailBehavior";

        public const string PinCodeAttemptsLeftKey = "AttemptsLeft";

        public const string PinCodeStateKey = "State";

        public const string PinCodeLockedTimeKey = "LockedTime";

        public const string PinCodeStateLocked = "LOCKED";

        public const string PinCodeStateBlocked = "BLOCKED";



        public const string PinCodeLock = "LOCK";

        public const string PinCodeBlock = "BLOCK";

        public static void ResetPinCodeSettings(ISettings settings)
        {
            // The state is cleared to an empty string, while the lock time and the attempts left
            // are cleared to null.
            settings.Set(PinCodeStateKey, String.Empty);
            settings.Set(PinCodeLockedTimeKey, (string)null);
            settings.Set(PinCodeAttemptsLeftKey, (string)null);
        }

        public static bool ValidatePinCode(string pincode)
        {
            // Example: with minimum length 4 and complexity off, "1234" passes; with complexity on
            // it fails for lack of letters and a symbol, while "Ab1!" passes. Null or empty always
            // fails.
            if (!String.IsNullOrEmpty(pincode) &&
                (pincode.Length >= PinCodeMinLength && !PinCodeIsComplex ||
                 pincode.Length >= PinCodeMinLength && PinCodeIsComplex && _pinCodeComplexRegex.IsMatch(pincode)))
            {
                return true;
            }

            return false;
        }
    }
}
