using System;
using Android.App;
using Android.Content;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// What an activity started with StartActivityForResultAsync gave back.
    /// </summary>
    public class ActivityResultEventArgs : EventArgs
    {
        public ActivityResultEventArgs(Result resultCode, Intent data, object extraData)
        {
            ResultCode = resultCode;
            Data = data;
            ExtraData = extraData;
        }

        public Result ResultCode { get; }

        public Intent Data { get; }

        /// <summary>
        /// The object the activity set with SetResultAsyncExtraData.
        /// </summary>
        public object ExtraData { get; }
    }
}
