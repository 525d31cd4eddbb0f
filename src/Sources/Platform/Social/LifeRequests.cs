/*
 * Declares a callback that reports whether a profile merge succeeded, together with its result.
 */
using Sources.Platform.Social.Requests;

namespace Sources.Platform.Social
{
    public delegate void CallbackMergeProfileResult(bool success, MergeProfileResult result);
}
